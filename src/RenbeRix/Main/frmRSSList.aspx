<%@ Page Language="C#" Inherits="RenbeRix.Main.frmRSSList" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuRssList" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="@Add" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmAddRss.aspx', 500, 300);" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="HyperGrid1" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextRssList" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
