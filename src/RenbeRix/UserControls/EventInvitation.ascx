<%@ Control Language="C#" Inherits="RenbeRix.UserControls.EventInvitation" %>
<asp:Literal ID="EventAboutLabel" runat="server" />
<hc:HyperButton ID="AcceptImageButton" runat="server" />
<hc:HyperButton ID="DeclineImageButton" runat="server" />
<hc:HyperButton ID="CheckAvailabilityButotn" runat="server" />
<hc:HyperButton ID="btnDelete" runat="server" Visible="false" />
<hc:HyperButton ID="CalendarImageButton" runat="server" />
<hc:SettingsContainer runat="server">
  <hc:TextSetting ID="EventSubjectLabel" runat="server" LabelResourceID="@Subject" ReadOnly="true" />
  <hc:TextSetting ID="EventAttendeesLabel" runat="server" LabelResourceID="~Invitation_Attendees" ReadOnly="true" />
  <hc:TextSetting ID="EventWhenLabel" runat="server" LabelResourceID="~Invitation_When" ReadOnly="true" />
  <hc:TextSetting ID="EventWhereLabel" runat="server" LabelResourceID="~Invitation_Where" ReadOnly="true" />
  <hc:TextSetting ID="EventReminderLabel" runat="server" LabelResourceID="~Invitation_Reminder" ReadOnly="true" />
  <hc:TextSetting ID="DescriptionLabel" runat="server" LabelResourceID="@Description" ReadOnly="true" />
  <hc:TextSetting ID="AcceptedLabel" runat="server" LabelResourceID="@Status" ReadOnly="true" />
</hc:SettingsContainer>
