<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmGateway" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuGateway" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="Tab1" runat="server" />
        <hc:HyperTabItem ID="Tab2" runat="server" />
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
            <hc:TextCheckBoxSetting ID="txtGatewayAddress" runat="server" />
            <hc:NumberSetting ID="txtPort" runat="server" />
            <hc:TextCheckBoxSetting ID="txtAuthUsername" runat="server" />
            <hc:PasswordSetting ID="txtAuthPassword" runat="server" />
            <hc:DropDownSetting ID="lstEncryptionType" runat="server" />
            <hc:DoubleDropDownSetting ID="lstPriority" runat="server" />
            <hc:TextSetting ID="txtGatewayDescription" runat="server" />
            <hc:CheckBoxSetting ID="chkIsZallaLioServer" runat="server" AutoPostBack="true" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="DetailsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <hc:TextSetting ID="txtZallaLioUrl" runat="server" />
            <hc:TextSetting ID="txtUserName" runat="server" />
            <hc:PasswordSetting ID="txtPassword" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
