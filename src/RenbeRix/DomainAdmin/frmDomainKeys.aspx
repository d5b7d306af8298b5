<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainKeys" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomainKeys" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnGenerate" runat="server" />
    <wc:MenuItem ID="btnTest" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="Update2" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="Tab1" runat="server" />
        <hc:HyperTabItem ID="Tab2" runat="server" />
        <hc:HyperTabItem ID="Tab3" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="OptionsTab" runat="server">
          <hc:SettingsContainer runat="server">
            <hc:CheckBoxSetting ID="chkDkimEnabled" runat="server" AutoPostBack="true" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="CertificateTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:TextSetting ID="txtSelector" runat="server" />
            <hc:DropDownSetting ID="lstKeySize" runat="server" />
            <hc:TextSetting ID="txtDnsName" runat="server" />
            <hc:MultiLineTextSetting ID="txtDnsValue" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="DkimSigningTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:DropDownSetting ID="lstCanonicalizationBody" runat="server" />
            <hc:DropDownSetting ID="lstCanonicalizationHeader" runat="server" />
            <hc:DropDownSetting ID="lstHashAlgorithm" runat="server" />
            <hc:DropDownSetting ID="lstHeaderFields" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer5" runat="server">
            <hc:MultiLineTextSetting ID="txtHeaderFields" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
