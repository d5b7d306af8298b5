<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmAlias" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtName" runat="server" />
    <hc:MultiLineTextSetting ID="txtEmails" runat="server" />
    <hc:CheckBoxSetting ID="chkIncludeAllDomainUsers" runat="server" />
    <hc:CheckBoxSetting ID="chkBypassGreylist" runat="server" />
    <hc:CheckBoxSetting ID="chkEnableForXmpp" runat="server" />
    <hc:CheckBoxSetting ID="chkShowInGAL" runat="server" />
    <hc:CheckBoxSetting ID="chkInternalOnly" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
