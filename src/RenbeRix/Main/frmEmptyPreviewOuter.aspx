<%@ Page Language="C#" Inherits="RenbeRix.Main.frmEmptyPreviewOuter" MasterPageFile="~/MasterPages/Default/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnPlaceholder" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="txtShareMessage" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@NoItemSelected" />
</asp:Content>
