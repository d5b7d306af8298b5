<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSpool" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSpool" runat="server">
    <wc:MenuItem ID="menuActions" runat="server" />
    <wc:MenuItem ID="menuForce" runat="server" />
    <wc:MenuItem ID="menuReset" runat="server" />
    <wc:MenuItem ID="menuResendQuarantine" runat="server" />
    <wc:MenuItem ID="menuSetPriority" runat="server" />
    <wc:MenuItem ID="menuItem10" runat="server" />
    <wc:MenuItem ID="menuItem9" runat="server" />
    <wc:MenuItem ID="menuItem8" runat="server" />
    <wc:MenuItem ID="menuItem7" runat="server" />
    <wc:MenuItem ID="menuItem6" runat="server" />
    <wc:MenuItem ID="menuItem5" runat="server" />
    <wc:MenuItem ID="menuItem4" runat="server" />
    <wc:MenuItem ID="menuItem3" runat="server" />
    <wc:MenuItem ID="menuItem2" runat="server" />
    <wc:MenuItem ID="menuItem1" runat="server" />
    <wc:MenuItem ID="menuView" runat="server" />
    <wc:MenuItem ID="menuViewMessage" runat="server" />
    <wc:MenuItem ID="menuViewRecipients" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnRefresh" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuSpool" runat="server" />
  <asp:Literal ID="DeleteLiteral" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
