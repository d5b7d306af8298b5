<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Contact" MasterPageFile="~/MasterPages/mp_MobileMain.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h2><asp:Label ID="lblHeaderTitle" runat="server" /></h2>
  <asp:HiddenField ID="NavHistory" runat="server" />
  <asp:HiddenField ID="ContactParameters" runat="server" />
  <asp:HiddenField ID="NewCategoryItem" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <asp:Literal ID="ltrlContact" runat="server" />
</asp:Content>
