<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmPublishDomainDefaults" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuPropagateDomainDefaults" runat="server">
    <wc:MenuItem ID="btnPropagate" runat="server" />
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
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="Technical" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:CheckBoxSetting ID="DomainLocation" runat="server" />
            <hc:CheckBoxSetting ID="DeliverLocallyForExternalDomain" runat="server" />
            <hc:CheckBoxSetting ID="SMTPAuthentication" runat="server" />
            <hc:CheckBoxSetting ID="BypassForwardBlacklist" runat="server" />
            <hc:CheckBoxSetting ID="BypassGreyListing" runat="server" />
            <hc:CheckBoxSetting ID="chkRestrictAutoResponses" runat="server" />
            <hc:CheckBoxSetting ID="LDAPOptOut" runat="server" />
            <hc:CheckBoxSetting ID="SpamRelayOption" runat="server" />
            <hc:CheckBoxSetting ID="SpamForwardOption" runat="server" />
            <hc:CheckBoxSetting ID="EnableTLS" runat="server" />
            <hc:CheckBoxSetting ID="EnableSRS" runat="server" />
            <hc:CheckBoxSetting ID="EnableCAC" runat="server" />
            <hc:CheckBoxSetting ID="ExcludeIPFromReceivedLine" runat="server" />
            <hc:CheckBoxSetting ID="EnablePersonalizeUserOverride" runat="server" />
            <hc:CheckBoxSetting ID="DeliverPostmasterToDomainAdmin" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="Features" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:CheckBoxSetting ID="EnableRemoteWipe" runat="server" />
            <hc:CheckBoxSetting ID="EnableActiveSyncManagement" runat="server" />
            <hc:CheckBoxSetting ID="EnableCalendar" runat="server" />
            <hc:CheckBoxSetting ID="CatchAllRestriction" runat="server" />
            <hc:CheckBoxSetting ID="CustomLoginDisplay" runat="server" />
            <hc:CheckBoxSetting ID="EnableContacts" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainContentFiltering" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainUserServiceControl" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainAliases" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainHistory" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainReports" runat="server" />
            <hc:CheckBoxSetting ID="EnableDomainSpamOptions" runat="server" />
            <hc:CheckBoxSetting ID="EnableEmailReports" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer2Col2" runat="server">
            <hc:CheckBoxSetting ID="EnableDisposableAddresses" runat="server" />
            <hc:CheckBoxSetting ID="EnableEWS" runat="server" />
            <hc:CheckBoxSetting ID="EnableFileStorage" runat="server" />
            <hc:CheckBoxSetting ID="EnableGoogleDriveIntegration" runat="server" />
            <hc:CheckBoxSetting ID="EnableIMAPRetrieval" runat="server" />
            <hc:CheckBoxSetting ID="EnableXmpp" runat="server" />
            <hc:CheckBoxSetting ID="EnableMailingLists" runat="server" />
            <hc:CheckBoxSetting ID="EnableMailSigning" runat="server" />
            <hc:CheckBoxSetting ID="EnableNotes" runat="server" />
            <hc:CheckBoxSetting ID="EnablePopRetrieval" runat="server" />
            <hc:CheckBoxSetting ID="EnableSmtpAccounts" runat="server" />
            <hc:CheckBoxSetting ID="EnableSyncML" runat="server" />
            <hc:CheckBoxSetting ID="EnableTasks" runat="server" />
            <hc:CheckBoxSetting ID="EnableUserReports" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="Limits" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:CheckBoxSetting ID="MaxDomainSize" runat="server" />
            <hc:CheckBoxSetting ID="MaxDomainAliases" runat="server" />
            <hc:CheckBoxSetting ID="MaxUsers" runat="server" />
            <hc:CheckBoxSetting ID="MaxAliases" runat="server" />
            <hc:CheckBoxSetting ID="MaxLists" runat="server" />
            <hc:CheckBoxSetting ID="chkMailingListMaxMessageSize" runat="server" />
            <hc:CheckBoxSetting ID="chkAllowDomainToOverrideMaximumMessageSize" runat="server" />
            <hc:CheckBoxSetting ID="MaxPopRetrievalAccounts" runat="server" />
            <hc:CheckBoxSetting ID="MaxImapRetrievalAccounts" runat="server" />
            <hc:CheckBoxSetting ID="MaxMessageSize" runat="server" />
            <hc:CheckBoxSetting ID="MaxRecipients" runat="server" />
            <hc:CheckBoxSetting ID="MaxActiveSyncAccounts" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="Sharing" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:CheckBoxSetting ID="SharedGAL" runat="server" />
            <hc:CheckBoxSetting ID="SharedCalendars" runat="server" />
            <hc:CheckBoxSetting ID="SharedContacts" runat="server" />
            <hc:CheckBoxSetting ID="SharedFolders" runat="server" />
            <hc:CheckBoxSetting ID="SharedNotes" runat="server" />
            <hc:CheckBoxSetting ID="SharedTasks" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewPriority" runat="server">
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:CheckBoxSetting ID="chkMessagePriority" runat="server" />
            <hc:CheckBoxSetting ID="chkMessagePriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkMailingListPriority" runat="server" />
            <hc:CheckBoxSetting ID="chkMailingListPriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkSizeThresholdPriority" runat="server" />
            <hc:CheckBoxSetting ID="chkSizeThresholdPriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkSizeThreshold" runat="server" />
            <hc:CheckBoxSetting ID="chkAutoResponderPriority" runat="server" />
            <hc:CheckBoxSetting ID="chkAutoResponderPriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkBouncePriority" runat="server" />
            <hc:CheckBoxSetting ID="chkBouncePriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkEmailReportPriority" runat="server" />
            <hc:CheckBoxSetting ID="chkEmailReportPriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkEventEmailPriority" runat="server" />
            <hc:CheckBoxSetting ID="chkEventEmailPriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry1Priority" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry1PriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry1Number" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry2Priority" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry2PriorityEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkCustomRetry2Number" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewThrottling" runat="server">
          <hc:SettingsContainer ID="SettingsContainer6" runat="server">
            <hc:CheckBoxSetting ID="chkMaxMessagesPerHour" runat="server" />
            <hc:CheckBoxSetting ID="chkThrottlingActionMessage" runat="server" />
            <hc:CheckBoxSetting ID="chkMaxSmtpOutBandwidthPerHour" runat="server" />
            <hc:CheckBoxSetting ID="chkThrottlingActionBandwidth" runat="server" />
            <hc:CheckBoxSetting ID="chkMaxBouncesReceivedPerHour" runat="server" />
            <hc:CheckBoxSetting ID="chkThrottlingActionBounces" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
