<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupMasterCategories" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <script type="text/javascript">function okclick() { window.parent.close(); }</script>
  <table ID="Table1" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" /><asp:Label ID="lblCategories" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtCategories" runat="server" TextMode="MultiLine" Rows="10" /></td></tr>
  </table>
  <table ID="Table2" runat="server">
    <tr><td><rx:SkinTextImageButton ID="OKImageButton" runat="server" /><rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" /></td></tr>
  </table>
  <asp:Label ID="lblScript" runat="server" />
</asp:Content>
