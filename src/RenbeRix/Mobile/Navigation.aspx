<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Navigation" MasterPageFile="~/MasterPages/mp_MobileMain.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="NavHistory" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <asp:Literal ID="ltrlNavigationList" runat="server" />
  <asp:Literal ID="ltrlNavigationPaging" runat="server" />
  <p><asp:Label ID="lblPageFooter" runat="server" /></p>
</asp:Content>
