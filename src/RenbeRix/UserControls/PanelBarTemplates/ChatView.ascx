<%@ Control Language="C#" Inherits="RenbeRix.UserControls.PanelBarTemplates.ChatView" %>
<h3 id="SectionHeader" runat="server"></h3>
<label id="FilterBoxLabel" runat="server" for="ChatFilterBox"></label>
<input type="text" id="ChatFilterBox" />
<a href="<%= EvbeDex.Web.WebPath.VirtualAppPath %>Main/frmChatHistorySearch.aspx" target="MainFrame"><%= RenbeRix.HelperClasses.GlobalStrings.ChatHistorySearch %></a>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
