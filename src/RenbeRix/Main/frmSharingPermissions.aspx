<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSharingPermissions" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSharePermissions" runat="server">
    <wc:MenuItem ID="btnAddUser" runat="server" ResourceID="@AddUser" />
    <wc:MenuItem ID="btnAddGroup" runat="server" ResourceID="@AddGroup" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="HyperGrid1" />
    <wc:MenuItem ID="btnBack" runat="server" ResourceID="@Back" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextSharePermissions" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">function DoubleClick(url) { SpawnHyperWindow(url, 450, 205, UpdateGrid); }</script>
</asp:Content>
