<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainResource" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer2" runat="server">
    <hc:TextSetting ID="txtName" runat="server" />
    <hc:DropDownSetting ID="ddType" runat="server" />
    <hc:CheckBoxSetting ID="cbIsRoom" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
