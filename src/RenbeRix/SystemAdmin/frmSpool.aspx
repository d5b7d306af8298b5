<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSpool" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSpool" runat="server">
    <wc:MenuItem ID="menuActions" runat="server" Value="actions" />
    <wc:MenuItem ID="menuForce" runat="server" Value="force" />
    <wc:MenuItem ID="menuReset" runat="server" Value="reset" />
    <wc:MenuItem ID="menuResendQuarantine" runat="server" Value="resend" />
    <wc:MenuItem ID="menuSetPriority" runat="server" Value="priority" />
    <wc:MenuItem ID="menuItem10" runat="server" Value="10" />
    <wc:MenuItem ID="menuItem9" runat="server" Value="9" />
    <wc:MenuItem ID="menuItem8" runat="server" Value="8" />
    <wc:MenuItem ID="menuItem7" runat="server" Value="7" />
    <wc:MenuItem ID="menuItem6" runat="server" Value="6" />
    <wc:MenuItem ID="menuItem5" runat="server" Value="5" />
    <wc:MenuItem ID="menuItem4" runat="server" Value="4" />
    <wc:MenuItem ID="menuItem3" runat="server" Value="3" />
    <wc:MenuItem ID="menuItem2" runat="server" Value="2" />
    <wc:MenuItem ID="menuItem1" runat="server" Value="1" />
    <wc:MenuItem ID="menuView" runat="server" Value="view" />
    <wc:MenuItem ID="menuViewMessage" runat="server" Value="viewmessage" />
    <wc:MenuItem ID="menuViewRecipients" runat="server" Value="viewrecipients" />
    <wc:MenuItem ID="btnDelete" runat="server" Value="delete" />
    <wc:MenuItem ID="btnRefresh" runat="server" Value="refresh" />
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
