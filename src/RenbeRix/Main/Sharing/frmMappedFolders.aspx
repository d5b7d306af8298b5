<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Sharing.frmMappedFolders" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMappedFolders" runat="server">
    <wc:MenuItem ID="btnConnect" runat="server" ResourceID="@Connect" Mode="ClientSide" />
    <wc:MenuItem ID="btnMyShares" runat="server" ResourceID="@MappedResources" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextMappedFolders" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
