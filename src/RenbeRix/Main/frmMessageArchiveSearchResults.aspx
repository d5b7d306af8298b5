<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMessageArchiveSearchResults" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSearchResults" runat="server">
    <wc:MenuItem ID="btnView" runat="server" ResourceID="@View" />
    <wc:MenuItem ID="btnDownload" runat="server" ResourceID="@Download" />
    <wc:MenuItem ID="btnCopyToMailbox" runat="server" ResourceID="@CopyToMailbox" />
    <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="@Refresh" />
    <wc:MenuItem ID="btnCancel" runat="server" ResourceID="@Cancel" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextAdvSearchResults" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="grdArchiveMessages" runat="server" />
      <asp:Timer ID="timer1" runat="server" Interval="3000" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
