<%@ Page Language="C#" Inherits="RenbeRix.Main.Calendar.frmEventRemindersRSS" %>
<html><body><form id="form1" runat="server"><asp:Label ID="lblMessage" runat="server" /></form></body></html>
