<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmContactConflict" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuConflict" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="AddNew" />
    <wc:MenuItem ID="btnReplace" runat="server" ResourceID="Replace" />
    <wc:MenuItem ID="btnSkip" runat="server" ResourceID="Skip" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <hc:HyperGrid ID="HyperGrid1" runat="server" />
  <hc:SettingsContainer ID="tblNewContact" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:SettingsContainer ID="tblReplacement" runat="server" /></ContentTemplate></asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
