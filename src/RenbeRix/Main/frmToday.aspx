<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmToday" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="today" TagName="CalendarToday" Src="~/UserControls/TodayPageTemplates/CalendarToday.ascx" %>
<%@ Register TagPrefix="today" TagName="RSSToday" Src="~/UserControls/TodayPageTemplates/RSSToday.ascx" %>
<%@ Register TagPrefix="today" TagName="MessagesToday" Src="~/UserControls/TodayPageTemplates/MessagesToday.ascx" %>
<%@ Register TagPrefix="today" TagName="TasksToday" Src="~/UserControls/TodayPageTemplates/TasksToday.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="upToday" runat="server">
    <ContentTemplate>
      <h2><asp:Literal ID="CurrentDateLiteral" runat="server" /></h2>
      <today:CalendarToday ID="calendarToday" runat="server" />
      <today:RSSToday ID="rssToday" runat="server" />
      <today:MessagesToday ID="messagesToday" runat="server" />
      <today:TasksToday ID="tasksToday" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
