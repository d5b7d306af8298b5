<%@ Page Language="C#" Inherits="RenbeRix.Public.optin" %>
<html>
<head runat="server"><title>List</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="ResultTextLabel" runat="server" />
  </form>
</body>
</html>
