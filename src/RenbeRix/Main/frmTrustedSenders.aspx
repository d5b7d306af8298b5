<%@ Page Language="C#" Inherits="RenbeRix.Main.frmTrustedSenders" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuTrustedSenders" runat="server">
    <wc:MenuItem ID="btnNew" runat="server" ResourceID="@New" Mode="ClientSide" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="HyperGrid1" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextMenuTrustedSenders" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
      <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">
    function NewItemUser() { SpawnHyperWindow('frmTrustedSender.aspx', 450, 300, UpdateGrid); }
    function NewItemDomain() { SpawnHyperWindow('frmTrustedSender.aspx?domain=true', 450, 300, UpdateGrid); }
    function DoubleClick(url) { SpawnHyperWindow(url, 450, 300, UpdateGrid); }
  </script>
</asp:Content>
