<%@ Page Language="C#" Inherits="RenbeRix.Main.frmComposeAddresses" AutoEventWireup="false" %>
<html>
<head><title>Addresses</title></head>
<frameset rows="*,40">
  <frame name="addresses" src="<%= TopUrl %>" />
  <frame name="buttons" src="frmComposeAddressBottom.aspx" scrolling="no" />
</frameset>
</html>
