<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmFileStorageEntry" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="EntrySettingsContainer" runat="server">
    <hc:TextSetting ID="ExtensionSetting" runat="server" />
    <hc:TextSetting ID="DescriptionSetting" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
