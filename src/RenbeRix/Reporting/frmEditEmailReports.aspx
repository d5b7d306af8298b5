<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmEditEmailReports" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel3" runat="server">
    <ContentTemplate>
      <wc:MenuBar ID="menuEmailReports" runat="server">
        <wc:MenuItem ID="btnNew" runat="server" />
        <wc:MenuItem ID="btnSend" runat="server" />
        <wc:MenuItem ID="btnEdit" runat="server" />
        <wc:MenuItem ID="btnDelete" runat="server" />
      </wc:MenuBar>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextEmailReports" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
