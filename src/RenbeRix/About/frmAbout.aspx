<%@ Page Language="C#" Inherits="RenbeRix.About.frmAbout" AutoEventWireup="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Literal ID="ProductName" runat="server" /></h1>
    <p><ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" /> <asp:Literal ID="ProductVersion" runat="server" /></p>
    <p><ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" /></p>
    <p><ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" /></p>
    <p><a id="STLink" runat="server"></a></p>
  </form>
</body>
</html>
