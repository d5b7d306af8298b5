<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmRss_Body" MasterPageFile="~/MasterPages/Default/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnPlaceholder" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h1><asp:Literal ID="litTitle" runat="server" /></h1>
  <div><asp:Literal ID="litDesc" runat="server" /></div>
  <h2><asp:Literal ID="litSub" runat="server" /></h2>
  <div><asp:Literal ID="litDate" runat="server" /></div>
  <div><asp:Literal ID="litArticle" runat="server" /></div>
</asp:Content>
