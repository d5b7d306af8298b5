<%@ Page Language="C#" Inherits="RenbeRix.Main.frmComposeAddressBottom" AutoEventWireup="false" %>
<html>
<body>
  <input type="button" value="OK" onclick="var f = parent.frames['addresses'].document.forms[0]; f.doit.value = 'true'; f.submit();" />
  <input type="button" value="Cancel" onclick="parent.close();" />
</body>
</html>
