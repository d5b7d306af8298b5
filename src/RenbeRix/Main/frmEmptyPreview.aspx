<%@ Page Language="C#" Inherits="RenbeRix.Main.frmEmptyPreview" MasterPageFile="~/MasterPages/Default/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@NoItemSelected" />
</asp:Content>
