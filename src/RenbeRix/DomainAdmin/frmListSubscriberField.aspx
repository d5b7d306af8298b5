<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListSubscriberField" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="Settings" runat="server">
    <hc:TextSetting ID="NameSetting" runat="server" />
    <hc:TextSetting ID="DefaultValueSetting" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
