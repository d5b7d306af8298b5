<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSmartHost" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSmartHost" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="tabOptions" runat="server" />
        <hc:HyperTabItem ID="tabDomains" runat="server" />
        <hc:HyperTabItem ID="tabSpam" runat="server" />
        <hc:HyperTabItem ID="tabZallaLio" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="OptionsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:DropDownSetting ID="ddMode" runat="server" AutoPostBack="true" />
            <hc:IPSetting ID="txtIPAddress" runat="server" />
            <hc:TextSetting ID="lblOr" runat="server" />
            <hc:IPSettingRange ID="txtIPRange" runat="server" />
            <hc:DropDownSetting ID="ddUserVerification" runat="server" />
            <hc:CheckBoxSetting ID="chkZallaLio" runat="server" AutoPostBack="true" />
            <hc:CheckBoxSetting ID="chkGreylist" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="DomainsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:DropDownSetting ID="ddDomainVerification" runat="server" AutoPostBack="true" />
            <hc:MultiLineTextSetting ID="txtDomains" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="SpamTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:DropDownSetting ID="ddNoSpamAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtNoValue" runat="server" />
            <hc:DropDownSetting ID="ddSpamLowAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtLowValue" runat="server" />
            <hc:DropDownSetting ID="ddSpamMedAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtMedValue" runat="server" />
            <hc:DropDownSetting ID="ddSpamHighAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtHighValue" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="ZallaLioTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:TextSetting ID="txtWebServiceUrl" runat="server" />
            <hc:TextSetting ID="txtSMUserName" runat="server" />
            <hc:PasswordSetting ID="txtSMPassword" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
