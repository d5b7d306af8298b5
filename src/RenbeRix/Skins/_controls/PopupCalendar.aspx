<%@ Page Language="C#" Inherits="RenbeRix.Skins._controls.PopupCalendar" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Plain.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Table ID="Table3" runat="server" />
  <asp:Table ID="Table2" runat="server">
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
    <asp:TableRow><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /><asp:TableCell /></asp:TableRow>
  </asp:Table>
  <asp:Label ID="Label1" runat="server" />
  <asp:Label ID="Label2" runat="server" />
  <asp:Label ID="lblPrevMonth" runat="server" />
  <asp:Label ID="lblNextMonth" runat="server" />
</asp:Content>
