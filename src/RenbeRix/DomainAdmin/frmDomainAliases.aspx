<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainAliases" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomainAliases" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuDomainAliases" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:LinkButton ID="lnkRefresh" runat="server" />
    <hc:HyperGrid ID="HyperGrid1" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
