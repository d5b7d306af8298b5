<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListTemplate" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="ButtonPanel" runat="server"><ContentTemplate>
    <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
    <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="MessagesSettings" runat="server">
    <hc:TextSetting ID="NameSetting" runat="server" />
    <hc:TextSetting ID="SubjectSetting" runat="server" />
  </hc:SettingsContainer>
  <rx:RadEditorEx ID="MessageEditor" runat="server" />
</asp:Content>
