<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSystemAdministrators" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSysAdmins" runat="server">
    <wc:MenuItem ID="btnNew" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:UpdatePanel ID="FilterBarUpdatePanel" runat="server">
    <ContentTemplate>
      <uc:SearchBar ID="FilterBar" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuSysAdmins" runat="server" />
  <asp:UpdatePanel ID="AdminsGridUpdatePanel" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="AdminsGrid" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
