<%@ Control Language="C#" Inherits="RenbeRix.UserControls.TodayPageTemplates.RSSToday" %>
<asp:Literal ID="litNews" runat="server" />
