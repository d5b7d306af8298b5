<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomainSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnPreview" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel3" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="tabNoSettings" runat="server" />
        <hc:HyperTabItem ID="tabRedirect" runat="server" />
        <hc:HyperTabItem ID="tabDomainInfo" runat="server" />
        <hc:HyperTabItem ID="tabSharing" runat="server" />
        <hc:HyperTabItem ID="tabMailingLists" runat="server" />
        <hc:HyperTabItem ID="tabGAL" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="PageViewNoSettings" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server" />
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewRedirect" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:TextSetting ID="lblDefaults" runat="server" />
            <hc:TextCheckBoxSetting ID="txtDomainUrl" runat="server" />
            <hc:CheckBoxSetting ID="chkOverride" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewDomainInfo" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:TextCheckBoxSetting ID="ctxSupportURL" runat="server" />
            <hc:TextSetting ID="txtSupportText" runat="server" />
            <hc:TextCheckBoxSetting ID="ctxLoginText" runat="server" />
            <rx:ImageUploadSettingEx ID="LogoUpload" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:CheckBoxSetting ID="chkLoginHTML" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewSharing" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:CheckBoxSetting ID="chkAllowAvailability" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewMailingLists" runat="server">
          <hc:SettingsContainer ID="MailingListsContainer" runat="server">
            <hc:TextCheckBoxSetting ID="txtMailingListHostHeader" runat="server" />
            <hc:NumberCheckBoxSetting ID="txtDisableDelivery" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PageViewGAL" runat="server">
          <hc:SettingsContainer ID="GALContainer" runat="server">
            <hc:CheckBoxSetting ID="chkMListGal" runat="server" />
            <hc:CheckBoxSetting ID="chkAliasGal" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:Button ID="btnUpload" runat="server" OnClick="btnUpload_Click" />
  <asp:TextBox ID="codeEditor" runat="server" />
  <ev:JavascriptIncludeControl ID="DropScript" runat="server" />
</asp:Content>
