<%@ Page Language="C#" Inherits="RenbeRix.About.Checkup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Checkup</title></head>
<body>
  <form id="Form1" runat="server">
    <asp:Label ID="Results" runat="server" />
  </form>
</body>
</html>
