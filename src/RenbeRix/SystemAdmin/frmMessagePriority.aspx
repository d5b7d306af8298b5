<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmMessagePriority" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMessagePriority" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuMessagePriority" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
