<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainAlias" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="tblAdd" runat="server">
    <hc:TextSetting ID="EditAliasName" runat="server" />
    <hc:TextSetting ID="PointsToLabel" runat="server" />
    <hc:CheckBoxSetting ID="EditCheckMx" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
