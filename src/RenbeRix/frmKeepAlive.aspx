<%@ Page Language="C#" Inherits="RenbeRix.frmKeepAlive" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="ContentLabel" runat="server" />
    <asp:LinkButton ID="lnkRefresh" runat="server" />
  </form>
</body>
</html>
