<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListedUser" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="Settings" runat="server">
    <hc:TextSetting ID="EmailAddressSetting" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
