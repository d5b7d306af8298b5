<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmPrintPreview" %>
<!DOCTYPE html>
<html><head runat="server"><title></title></head>
<body><form runat="server">
<asp:ScriptManager ID="scriptManager" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Timer ID="tmr1" runat="server" />
<asp:Literal ID="litReport" runat="server" />
</ContentTemplate></asp:UpdatePanel>
</form></body></html>
