<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.IMAdmin.frmGroupAdministration" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:LinkButton ID="btnAddAlias" runat="server" Text="Add" />
  <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" />
  <asp:ListBox ID="groupListBox" runat="server" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
</asp:Content>
