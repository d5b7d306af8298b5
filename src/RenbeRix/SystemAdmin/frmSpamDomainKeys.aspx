<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSpamDomainKeys" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:NumberSetting ID="txtPassWeight" runat="server" />
    <hc:NumberSetting ID="txtFailWeight" runat="server" />
    <hc:NumberSetting ID="txtNoneWeight" runat="server" />
    <hc:NumberSetting ID="txtMessageSizeSign" runat="server" />
    <hc:NumberSetting ID="txtMessageSizeVerify" runat="server" />
    <hc:DropDownSetting ID="lstMaxKeySize" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
