<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmProtocolSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuProtocolSettings" runat="server">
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
    <hc:HyperTabItem ID="Tab6" runat="server" />
    <hc:HyperTabItem ID="Tab7" runat="server" />
    <hc:HyperTabItem ID="Tab8" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="PageViewPOP" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:TextSetting ID="txtPOPBanner" runat="server" />
            <hc:NumberSetting ID="txtPOPCommandTimeout" runat="server" />
            <hc:NumberSetting ID="txtPOPMaxBadCommands" runat="server" />
            <hc:NumberSetting ID="txtPOPMaxThreads" runat="server" />
            <hc:FilePathSetting ID="txtPopRetrievalDownloadPath" runat="server" RequiresValue="false" />
            <hc:NumberSetting ID="txtPOPMaxThreadsRetrieval" runat="server" />
            <hc:NumberSetting ID="txtPopRetrievalInterval" runat="server" />
            <hc:TextSetting ID="PopHost" runat="server" />
            <hc:NumberCheckBoxSetting ID="POPPort" runat="server" RequiresValue="false" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewSMTP" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:TextSetting ID="txtSMTPBanner" runat="server" />
            <hc:DropDownSetting ID="lstRelayOptions" runat="server" />
            <hc:TextCheckBoxSetting ID="txtSessionTimeout" runat="server" />
            <hc:NumberSetting ID="txtCommandTimeout" runat="server" />
            <hc:NumberSetting ID="txtMaximumBadCommands" runat="server" />
            <hc:NumberSetting ID="txtMaximumThreads" runat="server" />
            <hc:NumberSetting ID="txtMaximumHopCount" runat="server" />
            <hc:NumberSetting ID="txtMaxIncomingMessageSizeInMB" runat="server" />
            <hc:NumberSetting ID="txtMaxBadRecipients" runat="server" />
            <hc:DropDownSetting ID="ddAppendReceivedLine" runat="server" />
            <hc:DropDownSetting ID="ddAuthMatch" runat="server" />
            <hc:NumberSetting ID="txtMaxMessagesPerSession" runat="server" />
            <hc:TextSetting ID="SMTPHost" runat="server" />
            <hc:NumberCheckBoxSetting ID="SMTPPort" runat="server" RequiresValue="false" />
            <hc:CheckBoxSetting ID="chkEnableVRFY" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableEXPN" runat="server" />
            <hc:CheckBoxSetting ID="chksmtpAuthBypassRelay" runat="server" />
            <hc:CheckBoxSetting ID="chkEnforceSMTPAuth" runat="server" />
            <hc:CheckBoxSetting ID="chkNoAuthLogin" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewIMAP" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:TextSetting ID="txtIMAPBanner" runat="server" />
            <hc:NumberSetting ID="txtIMAPCommandTimeout" runat="server" />
            <hc:NumberSetting ID="txtIMAPMaxBadCommands" runat="server" />
            <hc:NumberSetting ID="txtIMAPMaxConnections" runat="server" />
            <hc:FilePathSetting ID="txtIMAPRetrievalDownloadPath" runat="server" RequiresValue="false" />
            <hc:NumberSetting ID="txtIMAPMaxRetrievalThreads" runat="server" />
            <hc:NumberSetting ID="txtIMAPRetrievalInterval" runat="server" />
            <hc:TextSetting ID="IMAPHost" runat="server" />
            <hc:NumberCheckBoxSetting ID="IMAPPort" runat="server" RequiresValue="false" />
            <hc:CheckBoxSetting ID="chkIdleEnabled" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewLDAP" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:NumberSetting ID="txtLDAPSessionTimeout" runat="server" />
            <hc:NumberSetting ID="txtLDAPCommandTimeout" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewSMTPOut" runat="server">
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:DropDownSetting ID="lstOutboundIP" runat="server" />
            <hc:DropDownSetting ID="lstOutboundIPv6" runat="server" />
            <hc:CheckBoxSetting ID="chkFallback" runat="server" />
            <hc:NumberSetting ID="txtDeliveryCommandTimeout" runat="server" />
            <hc:NumberSetting ID="txtMaxSpamThreads" runat="server" />
            <hc:NumberSetting ID="txtMaxRelayThreads" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableDnsCache" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableTLS" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableAuthHdr" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableRemoteBounces" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewXMPP" runat="server">
          <hc:SettingsContainer ID="SettingsContainer6" runat="server">
            <hc:NumberSetting ID="txtXMPPMaxConnections" runat="server" />
            <hc:MultiLineTextSetting ID="txtXMPPUrlListeners" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewEWS" runat="server">
          <hc:SettingsContainer ID="SettingsContaner7" runat="server">
            <hc:DropDownSetting ID="ddEWSAutoClean" runat="server" />
            <hc:TextSetting ID="EWSHost" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewEAS" runat="server">
          <hc:SettingsContainer ID="SettingsContainer7" runat="server">
            <hc:TextSetting ID="ActiveSyncHost" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <ev:WarningMessage ID="RelayWarningMessage" runat="server" />
</asp:Content>
