<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmPopupUserList" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup(); return false;" />
  <ev:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="txtContents" runat="server" />
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="btnSubmit" runat="server" />
</asp:Content>
