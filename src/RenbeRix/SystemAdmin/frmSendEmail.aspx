<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSendEmail" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSendEmail" runat="server">
    <wc:MenuItem ID="btnSend" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:TextSetting ID="txtFrom" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:DropDownSetting ID="ddTo" runat="server" AutoPostBack="true" />
  <hc:TextSetting ID="txtTo" runat="server" />
  <hc:TextSetting ID="txtToHeader" runat="server" />
  <hc:TextSetting ID="txtSubject" runat="server" />
  <ev:HtmlEditor ID="ckeditor" runat="server" />
  <asp:TextBox ID="txtBody" runat="server" />
</asp:Content>
