<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmLogging" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuLogSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" />
    <hc:HyperTabItem ID="Tab2" runat="server" />
    <hc:HyperTabItem ID="Tab3" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="OptionsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:FilePathSetting ID="txtLogPath" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtLogCompressionInterval" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtLogCleaningInterval" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="DetailsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:DropDownSetting ID="lstLogLevelActiveSync" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelWebMail" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelAutoCleanFolders" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelDelivery" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelEvents" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelEWS" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelIMAP" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelRetrievalIMAP" runat="server" />
            <hc:DropDownSetting ID="lstIndexingLogLevel" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelLDAP" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelMailboxImport" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelMailingLists" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelMaintenance" runat="server" />
            <hc:DropDownSetting ID="lstLogMessageID" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelPOP" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelPopRetrieval" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelSMTP" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelSyncML" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelWebDAV" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelCalendars" runat="server" />
            <hc:DropDownSetting ID="lstLogLevelSharePoint" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="MailboxWatchTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:MultiLineTextSetting ID="txtMailboxWatchAddresses" runat="server" />
            <hc:CheckBoxSetting ID="chkEnableMailboxWatchLogging" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
