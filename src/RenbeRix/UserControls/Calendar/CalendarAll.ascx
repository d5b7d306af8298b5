<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Calendar.CalendarAll" %>
<hc:SuperHyperGrid ID="grdAllAppts" runat="server" />
<wc:MenuContext ID="contextCalAll" runat="server" />
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
