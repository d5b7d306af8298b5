<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Sharing.frmMyShares" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMyShares" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="@Add" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="HyperGrid1" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextMyShares" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
