<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainResources" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomainResources" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmDomainResource.aspx', 450, 250, UpdateGrid);" />
    <wc:MenuItem ID="btnEdit2" runat="server" />
    <wc:MenuItem ID="btnDelete2" runat="server" />
    <wc:MenuItem ID="btnRename" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextDomainResource" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:LinkButton ID="lnkRefresh" runat="server" />
    <hc:HyperGrid ID="HyperGrid1" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
