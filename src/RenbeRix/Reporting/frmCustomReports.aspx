<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmCustomReports" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuCustomReports" runat="server">
    <wc:MenuItem ID="btnNew" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextCustomReports" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
