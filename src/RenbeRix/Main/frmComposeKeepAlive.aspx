<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmComposeKeepAlive" %>
<html><body><asp:Label ID="lblContent" runat="server" /></body></html>
