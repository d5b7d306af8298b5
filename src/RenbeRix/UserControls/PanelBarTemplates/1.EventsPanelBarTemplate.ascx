<%@ Control Language="C#" Inherits="RenbeRix.UserControls.PanelBarTemplates.Events" %>
<asp:Literal ID="HeaderText" runat="server" />
<hc:HyperMenu ID="menuEventContext" runat="server" />
<hc:HyperMenu ID="menuEventActions" runat="server"><Items><hc:HyperMenuItem ID="menuEventActionsMenu" /></Items></hc:HyperMenu>
<hc:HyperTreeView ID="treeEvent" runat="server" />
<div id="Footer" runat="server"></div>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
