<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Popups.frmActivate" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnNext" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="scLicenseKey" runat="server">
    <hc:TextSetting ID="txtLicenseKey" runat="server" />
  </hc:SettingsContainer>
  <hc:SettingsContainer ID="scLogin" runat="server">
    <hc:TextSetting ID="txtEmailAddress" runat="server" />
    <hc:PasswordSetting ID="txtPassword" runat="server" />
  </hc:SettingsContainer>
  <asp:Literal ID="lblNote" runat="server" />
</asp:Content>
