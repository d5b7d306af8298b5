<%@ Page Language="C#" Inherits="RenbeRix.Common.Controls.Keyoti.Spellchecker" %>
<html>
<head runat="server"><title></title></head>
<body dir="<%= RtlStr %>">
  <form id="frmSpellchecker" runat="server"></form>
</body>
</html>
