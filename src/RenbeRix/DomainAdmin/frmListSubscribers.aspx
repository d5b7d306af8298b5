<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListSubscribers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuListSubscribers" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnUpload" runat="server" />
    <wc:MenuItem ID="btnDownload" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextListSubscribers" runat="server" />
  <uc:SearchBar ID="SearchBar" runat="server" />
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server"><ContentTemplate>
    <hc:SuperHyperGrid ID="SubscribersGrid" runat="server" />
    <asp:LinkButton ID="lnkRefresh" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
