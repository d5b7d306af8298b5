<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmLicenseManager" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuLicenseManager" runat="server">
    <wc:MenuItem ID="btnActivate" runat="server" />
    <wc:MenuItem ID="btnReactivate" runat="server" />
    <wc:MenuItem ID="btnDetails" runat="server" />
    <wc:MenuItem ID="btnBuyNow" runat="server" />
    <wc:MenuItem ID="btnTrial" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuLicensing" runat="server" />
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
