<%@ Page Language="C#" Inherits="RenbeRix.HelperClasses.CustomPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
  <form runat="server">
    <p><%= HttpUtility.HtmlEncode(RenbeRix.Global.CurrentUser.FullName) %> (<%= HttpUtility.HtmlEncode(RenbeRix.Global.CurrentUser.EmailAddress) %>)</p>
  </form>
</body>
</html>
