<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.Calendar" %>
<asp:Literal ID="HeaderText" runat="server" />
<hc:HyperMenu ID="menuCal" runat="server"><Items><hc:HyperMenuItem ID="menuGlobalNew" ResourceID="New" /></Items></hc:HyperMenu>
<hc:HyperTreeView ID="treeCal" runat="server" />
<div id="Footer" runat="server"></div>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
