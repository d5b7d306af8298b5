<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmPopupContactsList" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="ListsUpdatePanel" runat="server"><ContentTemplate>
    <asp:DropDownList ID="cmboContactLists" runat="server" AutoPostBack="true" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate>
    <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
    <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
