<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmUsers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuUsers" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="New" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnReindex" runat="server" ResourceID="Reindex" />
    <wc:MenuItem ID="btnImport" runat="server" ResourceID="Import" />
    <wc:MenuItem ID="btnImpersonate" runat="server" ResourceID="Impersonate" />
    <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="Refresh" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextUsers" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
