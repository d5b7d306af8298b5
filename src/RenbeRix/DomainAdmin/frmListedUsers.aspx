<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListedUsers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuListedUsers" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnUpload" runat="server" />
    <wc:MenuItem ID="btnDownload" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextListedUsers" runat="server" />
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server"><ContentTemplate>
    <hc:HyperGrid ID="ListedGrid" runat="server" />
    <asp:LinkButton ID="lnkRefresh" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
