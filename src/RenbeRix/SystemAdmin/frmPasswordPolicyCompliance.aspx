<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmPasswordPolicyCompliance" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="lnkRefresh" runat="server" />
  <wc:MenuItem ID="btnSendEmail" runat="server" />
  <wc:MenuItem ID="btnExportCSV" runat="server" />
  <wc:MenuContext ID="contextMenuPassword" runat="server" />
  <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
