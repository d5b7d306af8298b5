<%@ Control Language="C#" Inherits="RenbeRix.UserControls.UserSettings" %>
<hc:HyperMultiPage ID="MultiPage" runat="server">
  <hc:HyperPageView ID="UserPage" runat="server">
    <hc:SettingsContainer ID="tblUser" runat="server">
      <hc:TextSetting ID="txtUserName" runat="server" LabelResourceID="@Username" Visible="false" />
      <hc:TextSetting ID="txtDisplayName" runat="server" LabelResourceID="@DisplayName" />
      <hc:PasswordSetting ID="txtCurrentPassword" runat="server" LabelResourceID="UserControls.UserSettings_CurrentPassword" />
      <hc:PasswordSetting ID="txtPassword" runat="server" LabelResourceID="@Password" />
      <hc:PasswordSetting ID="txtConfirmPassword" runat="server" LabelResourceID="@ConfirmPassword" />
      <hc:DropDownSetting ID="ddTimeZone" runat="server" LabelResourceID="UserControls.UserSettings_TimeZone" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="DisplayPage" runat="server">
    <hc:SettingsContainer ID="tblDisplay" runat="server">
      <hc:DropDownSetting ID="ddDisplayMessagesAs" runat="server" LabelResourceID="UserControls.UserSettings_DisplayMessagesAs" />
      <hc:CheckBoxSetting ID="chkPreviewAutoMarkAsRead" runat="server" LabelResourceID="UserControls.UserSettings_PreviewAutoMarkAsRead" />
      <hc:CheckBoxSetting ID="chkBlockImages" runat="server" LabelResourceID="UserControls.UserSettings_BlockImages" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="ComposePage" runat="server">
    <hc:SettingsContainer ID="tblCompose" runat="server">
      <hc:DropDownSetting ID="ddComposeAs" runat="server" LabelResourceID="UserControls.UserSettings_ComposeAs" />
      <hc:TextSetting ID="txtReplyIndicator" runat="server" LabelResourceID="UserControls.UserSettings_ReplyIndicator" />
      <hc:CheckBoxSetting ID="chkSaveSentItems" runat="server" LabelResourceID="UserControls.UserSettings_SaveSentItems" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="ForwardPage" runat="server">
    <hc:SettingsContainer ID="tblForward" runat="server">
      <hc:TextSetting ID="txtForwardingAddress" runat="server" LabelResourceID="UserControls.UserSettings_ForwardingAddress" />
      <hc:CheckBoxSetting ID="chkDeleteMessageOnForward" runat="server" LabelResourceID="UserControls.UserSettings_DeleteMessageOnForward" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="PlusAddressPage" runat="server">
    <hc:SettingsContainer ID="tblPlusAddress" runat="server">
      <hc:CheckBoxSetting ID="chkPlusEnabled" runat="server" LabelResourceID="UserControls.UserSettings_PlusEnabled" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
</hc:HyperMultiPage>
