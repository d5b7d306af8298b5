<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmEditSystemMessage" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:TextSetting ID="MessageNameSetting" runat="server" />
  <hc:TextSetting ID="SenderName" runat="server" />
  <hc:TextSetting ID="SenderEmail" runat="server" />
  <hc:TextSetting ID="SubjectSetting" runat="server" />
  <ev:HtmlEditor ID="ckeditor" runat="server" />
</asp:Content>
