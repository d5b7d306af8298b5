<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmVirusAdministration" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuVirusAdmin" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnUpdate" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="Tab1" runat="server" />
        <hc:HyperTabItem ID="Tab2" runat="server" />
        <hc:HyperTabItem ID="Tab3" runat="server" />
        <hc:HyperTabItem ID="Tab4" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="OptionsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:DropDownSetting ID="lstVirusQuarantine" runat="server" />
            <hc:FilePathSetting ID="txtPath" runat="server" />
            <hc:CheckBoxSetting ID="chkClamEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkCommandEnabled" runat="server" />
            <hc:CheckBoxSetting ID="chkCommtouchEnabled" runat="server" />
            <hc:IPSetting ID="txtClamIPAddress" runat="server" />
            <hc:NumberSetting ID="txtClamPort" runat="server" />
            <hc:CheckBoxSetting ID="chkClamRemote" runat="server" />
            <hc:NumberSetting ID="txtClamTimeout" runat="server" />
            <hc:NumberSetting ID="txtClamFailures" runat="server" />
            <hc:TextSetting ID="litLastUpdate" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="ClamTab" runat="server" />
        <hc:HyperPageView ID="CommandTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:TextSetting ID="txtCommandLine" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="CommtouchTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:SettingsHeader ID="VirusHeader" runat="server" />
            <hc:DropDownSetting ID="ddlVirusAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtVirusActionData" runat="server" />
            <hc:SettingsHeader ID="HighHeader" runat="server" />
            <hc:DropDownSetting ID="ddlHighAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtHighActionData" runat="server" />
            <hc:SettingsHeader ID="MediumHeader" runat="server" />
            <hc:DropDownSetting ID="ddlMediumAction" runat="server" AutoPostBack="true" />
            <hc:TextSetting ID="txtMediumActionData" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
