<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Appointment" MasterPageFile="~/MasterPages/mp_MobileMain.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h2><asp:Label ID="lblHeaderTitle" runat="server" /></h2>
  <asp:HiddenField ID="NavHistory" runat="server" />
  <asp:HiddenField ID="EventParameters" runat="server" />
  <asp:HiddenField ID="NewCategoryItem" runat="server" />
  <asp:HiddenField ID="EventRecurrenceInfo" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <asp:Literal ID="ltrlEvent" runat="server" />
</asp:Content>
