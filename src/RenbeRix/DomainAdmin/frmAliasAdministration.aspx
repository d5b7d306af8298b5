<%@ Page Language="C#" Inherits="RenbeRix.frmAliasAdministration" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnAddAlias" runat="server" Text="Add" />
  <asp:ListBox ID="lbAliases" runat="server" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <asp:LinkButton ID="btnSetAsCatchAll" runat="server" Text="Set as catch-all" />
  <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
</asp:Content>
