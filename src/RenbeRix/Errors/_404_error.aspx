<%@ Page Language="C#" Inherits="RenbeRix.Errors._404_error" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>404</title></head>
<body>
  <form id="form1" runat="server">
    <h1>404</h1>
  </form>
</body>
</html>
