<%@ Page Language="C#" Inherits="RenbeRix.Main.frmCategoryFilter" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="ListsUpdatePanel" runat="server">
    <ContentTemplate>
      <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup(); return false;" />
      <ev:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
