<%@ Control Language="C#" Inherits="RenbeRix.UserControls.TodayPageTemplates.MessagesToday" %>
<asp:Literal ID="litMessages" runat="server" />
