<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSpamAssassinServer" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtSAServerName" runat="server" />
    <hc:IPSetting ID="txtSAServerIP" runat="server" />
    <hc:NumberSetting ID="txtSAServerPort" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
