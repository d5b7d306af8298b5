<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSpamURIBL" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtName" runat="server" />
    <hc:TextSetting ID="txtNewDescription" runat="server" />
    <hc:NumberSetting ID="txtWeight" runat="server" />
    <hc:TextSetting ID="txtMaxWeight" runat="server" />
    <hc:TextSetting ID="txtDomainLookup" runat="server" />
    <hc:TextCheckBoxSetting ID="txtRequiredIP" runat="server" />
    <hc:CheckBoxSetting ID="chkBitmap" runat="server" />
  </hc:SettingsContainer>
  <hc:SettingsContainer ID="StatsSettingsContainer" runat="server">
    <hc:SettingsHeader ID="SettingsHeader1" runat="server" />
    <hc:TextSetting ID="txtLast5Minutes" runat="server" />
    <hc:TextSetting ID="txtLast15Minutes" runat="server" />
    <hc:TextSetting ID="txtLastHour" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
