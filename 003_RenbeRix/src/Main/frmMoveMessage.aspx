<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMoveMessage" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="selectedFolder" runat="server" />
  <hc:HyperTreeView ID="treeFolders" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Cancel" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
