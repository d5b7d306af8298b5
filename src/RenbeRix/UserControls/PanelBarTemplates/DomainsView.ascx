<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.DomainsView" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
  <wc:MenuBar ID="menuDomains" runat="server">
    <wc:MenuItem ID="btnNewDomain" runat="server" Value="new" />
    <wc:MenuItem ID="btnDelete" runat="server" Value="delete" />
    <wc:MenuItem ID="menuDomainActions" runat="server" Value="actions" />
    <wc:MenuItem ID="menuSelectAll" runat="server" Value="selectall" />
    <wc:MenuItem ID="menuEdit" runat="server" Value="edit" />
    <wc:MenuItem ID="menuDelete" runat="server" Value="delete" />
    <wc:MenuItem ID="menuManage" runat="server" Value="manage" />
    <wc:MenuItem ID="menuExportCSV" runat="server" Value="exportcsvall" />
  </wc:MenuBar>
  <uc:SearchBar ID="searchBarDomains" runat="server" />
  <div ID="SectionHeader" runat="server">
  </div>
  <wc:MenuContext ID="contextMenuDomains" runat="server" />
  <asp:LinkButton ID="lnkFilter" runat="server" />
  <hc:SuperHyperGrid ID="grdDomains" runat="server" />
  <ev:ScriptBlock ID="ScriptBlock1" runat="server" />
