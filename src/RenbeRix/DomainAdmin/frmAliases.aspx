<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmAliases" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuAliases" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnCatchAll" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuAliases" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:LinkButton ID="lnkRefresh" runat="server" />
    <hc:HyperGrid ID="HyperGrid1" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
