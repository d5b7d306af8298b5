<%@ Page Language="C#" Inherits="RenbeRix.Main.frmViewContacts" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:DropDownList ID="lstSearchTypes" runat="server"><asp:ListItem Text="Name" /><asp:ListItem Text="Email Address" /></asp:DropDownList>
  <asp:TextBox ID="txtSearch" runat="server" />
  <asp:LinkButton ID="btnGo" runat="server" Text="Go" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
  <asp:DataGrid ID="dgOutput" runat="server" Visible="false" AutoGenerateColumns="false" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:BoundColumn HeaderText="Favorite" DataField="IsFavorite" />
      <asp:BoundColumn HeaderText="First Name" DataField="FirstName" SortExpression="firstname" />
      <asp:BoundColumn HeaderText="Last Name" DataField="LastName" SortExpression="lastname" />
      <asp:BoundColumn HeaderText="Email Address" DataField="Email" SortExpression="email" />
      <asp:HyperLinkColumn Text="Edit" DataNavigateUrlField="guid" DataNavigateUrlFormatString="frmAddEditContact.aspx?guid={0}" />
      <asp:HyperLinkColumn Text="Delete" DataNavigateUrlField="guid" DataNavigateUrlFormatString="frmViewContacts.aspx?deletecontactguid={0}" />
    </Columns>
  </asp:DataGrid>
</asp:Content>
