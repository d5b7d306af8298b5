<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.Notes" %>
<asp:Literal ID="HeaderText" runat="server" />
<hc:HyperTreeView ID="treeNotes" runat="server" />
<div id="Footer" runat="server"></div>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
