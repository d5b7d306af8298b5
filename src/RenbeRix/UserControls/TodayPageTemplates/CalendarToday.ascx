<%@ Control Language="C#" Inherits="RenbeRix.UserControls.TodayPageTemplates.CalendarToday" %>
<asp:Literal ID="litEvents" runat="server" />
