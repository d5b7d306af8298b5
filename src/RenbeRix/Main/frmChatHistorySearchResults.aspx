<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmChatHistorySearchResults" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuChatSearchResults" runat="server">
    <wc:MenuItem ID="btnView" runat="server" ResourceID="@View" Mode="ClientSide" />
    <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="@Refresh" />
    <wc:MenuItem ID="btnBack" runat="server" ResourceID="@Back" NavigateUrl="frmChatHistorySearch.aspx" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextSearchResults" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="grdArchiveMessages" runat="server" />
      <asp:Timer ID="timer1" runat="server" Interval="3000" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">var doAutoRefresh = true; function OpenMessage(url) { OpenNewMessage(url, 700, 500); }</script>
</asp:Content>
