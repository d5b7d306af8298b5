<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmDefaultDomainSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDefaultDomainSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" />
    <hc:HyperTabItem ID="Tab2" runat="server" />
    <hc:HyperTabItem ID="Tab3" runat="server" />
    <hc:HyperTabItem ID="Tab4" runat="server" />
    <hc:HyperTabItem ID="Tab5" runat="server" />
    <hc:HyperTabItem ID="Tab8" runat="server" />
    <hc:HyperTabItem ID="Tab6" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="PageViewTechnical" runat="server" />
        <hc:HyperPageView ID="PageViewOptions" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:CheckBoxSetting ID="chkEnableRemoteWipe" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableActiveSyncManagement" runat="server" />
            <hc:CheckBoxSetting ID="chkShowCalendar" runat="server" />
            <hc:CheckBoxSetting ID="chkCatchAllRestriction" runat="server" />
            <hc:CheckBoxSetting ID="chkShowContacts" runat="server" />
            <hc:CheckBoxSetting ID="chkShowContentFiltering" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableDomainUserServiceControl" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableDisposableAddresses" runat="server" />
            <hc:CheckBoxSetting ID="chkAllowDomainAliases" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableDomainHistory" runat="server" />
            <hc:CheckBoxSetting ID="chkShowDomainReports" runat="server" />
            <hc:CheckBoxSetting ID="chkShowSpam" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableEmailReports" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableEWS" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer1Col2" runat="server">
            <hc:CheckBoxSetting ID="chkEnableFileStorage" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableGoogleDriveIntegration" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableIMAPRetrieval" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableXmpp" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomLoginDisplay" runat="server" />
            <hc:CheckBoxSetting ID="chkShowListMenu" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableMailSigning" runat="server" />
            <hc:CheckBoxSetting ID="chkShowNotes" runat="server" />
            <hc:CheckBoxSetting ID="chkEnablePopRetrieval" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableSmtpAccounts" runat="server" />
            <hc:CheckBoxSetting ID="chkSyncML" runat="server" />
            <hc:CheckBoxSetting ID="chkShowTasks" runat="server" />
            <hc:CheckBoxSetting ID="chkShowUserReports" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewLimits" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:NumberSetting ID="txtMaxDomainSize" runat="server" />
            <hc:NumberSetting ID="txtMaxDomainAliases" runat="server" />
            <hc:NumberSetting ID="txtMaxMailboxUsers" runat="server" />
            <hc:NumberSetting ID="txtMaxAliases" runat="server" />
            <hc:NumberSetting ID="txtMaxLists" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtMailingListMaxMessageSize" runat="server" />
            <hc:NumberSetting ID="txtMaxPopRetrievalAccounts" runat="server" />
            <hc:NumberSetting ID="txtMaxImapRetrievalAccounts" runat="server" />
            <hc:NumberSetting ID="txtMaxMessageSize" runat="server" />
            <hc:NumberSetting ID="txtMaxRecipients" runat="server" />
            <hc:NumberSetting ID="txtMaxActiveSyncAccounts" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewSharing" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:CheckBoxSetting ID="chkSharedGlobalAddressList" runat="server" />
            <hc:CheckBoxSetting ID="chkSharedCal" runat="server" />
            <hc:CheckBoxSetting ID="chkSharedContact" runat="server" />
            <hc:CheckBoxSetting ID="chkSharedFolder" runat="server" />
            <hc:CheckBoxSetting ID="chkSharedNotes" runat="server" />
            <hc:CheckBoxSetting ID="chkSharedTask" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewPriority" runat="server">
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:DropDownCheckBoxSetting ID="lstMessagePriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstMailingListPriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstPriorityOverSize" runat="server" />
            <hc:NumberSetting ID="txtMessageSizeThreshold" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstAutoResponderPriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstBouncePriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstEmailReportPriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstEventEmailPriority" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstFirstRetryPriority" runat="server" />
            <hc:NumberSetting ID="txtRetry1Number" runat="server" />
            <hc:DropDownCheckBoxSetting ID="lstSecondRetryPriority" runat="server" />
            <hc:NumberSetting ID="txtRetry2Number" runat="server" />
            <hc:NumberSetting ID="txtMaxMessagesPerHour" runat="server" />
            <hc:DropDownSetting ID="lstThrottlingActionMessage" runat="server" />
            <hc:NumberSetting ID="txtMaxBandwidthPerHour" runat="server" />
            <hc:DropDownSetting ID="lstThrottlingActionBandwidth" runat="server" />
            <hc:NumberSetting ID="txtMaxBouncesReceivedPerHour" runat="server" />
            <hc:DropDownSetting ID="lstThrottlingActionBounces" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewThrottling" runat="server" />
        <hc:HyperPageView ID="PageViewEvents" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:DropDownSetting ID="ddCategories" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:FilePathSetting ID="txtDomainPath" runat="server" />
  <hc:DropDownSetting ID="ddDomainLocation" runat="server" />
  <hc:CheckBoxSetting ID="chkDeliverLocally" runat="server" />
  <hc:DropDownSetting ID="lstSpamRelayingOption" runat="server" />
  <hc:DropDownSetting ID="lstSpamForwardingOption" runat="server" />
  <hc:DropDownSetting ID="lstTLSOption" runat="server" />
  <hc:DropDownSetting ID="lstSRSOption" runat="server" />
  <hc:DropDownSetting ID="lstCACOption" runat="server" />
  <hc:CheckBoxSetting ID="chkSMTPAuthentication" runat="server" />
  <hc:CheckBoxSetting ID="chkRestrictAutoResponses" runat="server" />
  <hc:CheckBoxSetting ID="chkBypassGreyListing" runat="server" />
  <hc:CheckBoxSetting ID="chk_LDAP_EnableOptOut" runat="server" />
  <hc:CheckBoxSetting ID="chk_ExludeReceivedIP" runat="server" />
  <hc:CheckBoxSetting ID="chkEnableUserPersonalizeOverride" runat="server" />
  <hc:CheckBoxSetting ID="chkDeliverPostmasterToDomainAdmin" runat="server" />
  <ev:WarningMessage ID="HostNameWarningMessage" runat="server" />
  <div ID="TableContainer" runat="server">
  </div>
</asp:Content>
