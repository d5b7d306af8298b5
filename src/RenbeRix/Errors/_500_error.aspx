<%@ Page Language="C#" Inherits="RenbeRix.Errors._500_error" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>500</title></head>
<body>
  <form id="form1" runat="server">
    <h1>500</h1>
    <asp:Literal ID="txtException" runat="server" />
  </form>
</body>
</html>
