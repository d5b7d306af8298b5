<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmGeneralSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuGeneralSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnPreview" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel3" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="Tab3" runat="server" />
        <hc:HyperTabItem ID="Tab2" runat="server" />
        <hc:HyperTabItem ID="Tab4" runat="server" />
        <hc:HyperTabItem ID="Tab5" runat="server" />
        <hc:HyperTabItem ID="Tab7" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuSpool" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="PageViewMailHandling" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:TextSetting ID="txtHostName" runat="server" />
            <hc:TextSetting ID="txtPostmasterMailbox" runat="server" />
            <hc:IPSetting ID="txtDNS1" runat="server" />
            <hc:IPSetting ID="txtDNS2" runat="server" />
            <hc:TextCheckBoxSetting ID="txtServerURL" runat="server" />
            <hc:CheckBoxSetting ID="chkAllowDomainsToOverride" runat="server" />
            <hc:CheckBoxSetting ID="chkDeliverPostmasterToDomainOnly" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewLoginDisplay" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <rx:ImageUploadSettingEx ID="imageUpload" runat="server" />
            <hc:TextCheckBoxSetting ID="ctxSupportURL" runat="server" />
            <hc:TextSetting ID="txtSupportText" runat="server" />
            <hc:TextCheckBoxSetting ID="ctxLoginText" runat="server" />
            <rx:ImageUploadSettingEx ID="LogoUpload" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:CheckBoxSetting ID="chkLoginHTML" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewSpool" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:FilePathSetting ID="txtSpoolPath" runat="server" />
            <hc:NumberSetting ID="txtSubSpools" runat="server" />
            <hc:NumberSetting ID="txtDeliveryDelay" runat="server" />
            <hc:TextSetting ID="txtTimeBetweenRetries" runat="server" />
            <hc:NumberSetting ID="txtAttemptsBeforeDNSBounce" runat="server" />
            <hc:NumberSetting ID="txtAttemtpsBeforeNotification" runat="server" />
            <hc:TextCheckBoxSetting ID="txtSpoolExecutableCmdLine" runat="server" />
            <hc:NumberSetting ID="txtCommandLineTimeout" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewReports" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:NumberCheckBoxSetting ID="txtAutoCleanServerStatFiles" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtAutoCleanDomainStatFiles" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtAutoCleanUserStatFiles" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewIndex" runat="server">
          <hc:SettingsContainer ID="SCIndexing" runat="server">
            <hc:NumberSetting ID="txtIndexingThreads" runat="server" />
            <hc:NumberSetting ID="txtIndexSegmentFileCountBeforeOptimization" runat="server" />
            <hc:NumberSetting ID="txtItemsToIndexBeforeForcingGarbageCollection" runat="server" />
            <hc:NumberSetting ID="txtItemsToIndexPerPass" runat="server" />
            <hc:NumberSetting ID="txtSecondsInQueueBeforeIndex" runat="server" />
            <hc:NumberSetting ID="txtNumberOfDeletedDocumentsBeforeOptimize" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <ev:WarningMessage ID="HostNameWarningMessage" runat="server" />
  <asp:Button ID="btnUpload" runat="server" OnClick="btnUpload_Click" />
  <asp:TextBox ID="codeEditor" runat="server" />
  <ev:JavascriptIncludeControl ID="DropScript" runat="server" />
</asp:Content>
