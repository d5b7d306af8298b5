<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmUserGroup" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server">
    <hc:TextSetting ID="groupNameBox" runat="server" />
    <hc:ExtensibleSetting ID="Ex1" runat="server"><asp:TableCell><asp:ListBox ID="listUsers" runat="server" SelectionMode="Multiple" /></asp:TableCell></hc:ExtensibleSetting>
  </hc:SettingsContainer>
</asp:Content>
