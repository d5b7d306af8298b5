<%@ Control Language="C#" Inherits="RenbeRix.UserControls.TodayPageTemplates.TasksToday" %>
<asp:Literal ID="litTasks" runat="server" />
