<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListSubscriberFields" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSubscriberFields" runat="server">
    <wc:MenuItem ID="btnNew" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextSubscriberFields" runat="server" />
  <asp:UpdatePanel ID="GridPanel" runat="server"><ContentTemplate>
    <hc:HyperGrid ID="FieldsGrid" runat="server" />
    <asp:LinkButton ID="lnkRefresh" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
