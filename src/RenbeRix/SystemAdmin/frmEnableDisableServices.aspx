<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmEnableDisableServices" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuServices" runat="server">
    <wc:MenuItem ID="btnStart" runat="server" />
    <wc:MenuItem ID="btnStop" runat="server" />
    <wc:MenuItem ID="btnStartAll" runat="server" />
    <wc:MenuItem ID="btnStopAll" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuServices" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
