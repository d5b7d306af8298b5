<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMessageRetrievals" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuRetrieval" runat="server">
    <wc:MenuItem ID="btnNew" runat="server" ResourceID="New" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnRetrieve" runat="server" ResourceID="Retrieve" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextRetrieval" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
