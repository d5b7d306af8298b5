<%@ Page Language="C#" Inherits="RenbeRix.m.Default" %>
<!DOCTYPE html>
<html>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
