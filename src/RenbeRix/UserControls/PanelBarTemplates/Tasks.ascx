<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.Tasks" %>
<asp:Literal ID="HeaderText" runat="server" />
<hc:HyperMenu ID="menuTasks" runat="server"><Items><hc:HyperMenuItem ID="menuGlobalNew" ResourceID="New" /></Items></hc:HyperMenu>
<hc:HyperTreeView ID="treeTask" runat="server" />
<div id="Footer" runat="server"></div>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
