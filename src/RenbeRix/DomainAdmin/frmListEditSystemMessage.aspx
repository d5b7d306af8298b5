<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListEditSystemMessage" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="MessagesSettings" runat="server">
    <hc:TextSetting ID="MessageNameSetting" runat="server" />
    <hc:TextSetting ID="EditedOnSetting" runat="server" />
    <hc:TextSetting ID="SubjectSetting" runat="server" />
  </hc:SettingsContainer>
  <ev:HtmlEditor ID="ckeditor" runat="server" />
</asp:Content>
