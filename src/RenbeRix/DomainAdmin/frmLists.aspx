<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmLists" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuLists" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnSendDigest" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextLists" runat="server" />
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate>
    <hc:HyperGrid ID="HyperGrid1" runat="server" />
    <asp:Label ID="txtShareMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
