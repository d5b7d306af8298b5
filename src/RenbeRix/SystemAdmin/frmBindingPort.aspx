<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmBindingPort" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <ev:ButtonBarIcon ID="btnVerify" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="scIP" runat="server">
        <hc:DropDownSetting ID="ddProtocol" runat="server" AutoPostBack="true" />
        <hc:DropDownSetting ID="ddEncryption" runat="server" AutoPostBack="true" />
        <hc:TextSetting ID="txtName" runat="server" />
        <hc:NumberSetting ID="txtPort" runat="server" />
        <hc:TextSetting ID="txtCertificate" runat="server" />
        <hc:PasswordSetting ID="txtCertPass" runat="server" />
        <hc:TextSetting ID="txtDescription" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
