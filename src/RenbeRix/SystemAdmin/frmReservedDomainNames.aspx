<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmReservedDomainNames" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuReservedDomainNames" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextRerservedDomains" runat="server" />
  <asp:UpdatePanel ID="upReservedDomainsGrid" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="grdReservedDomains" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
