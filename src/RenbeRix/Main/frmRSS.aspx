<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmRSS" MasterPageFile="~/MasterPages/Default/InnerSplit.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuRss" runat="server">
    <wc:MenuItem ID="btnRead2" runat="server" ResourceID="@Read" Mode="ClientSide" />
    <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="@Refresh" OnClick="ForceUpdateButton_Click" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextRss" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
