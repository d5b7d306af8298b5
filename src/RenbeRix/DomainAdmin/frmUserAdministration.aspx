<%@ Page Language="C#" Inherits="RenbeRix.frmUserAdministration" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:ListBox ID="lbUsers" runat="server" />
  <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <asp:LinkButton ID="btnSetAsPrimaryUser" runat="server" Text="Set as primary domain user" />
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
</asp:Content>
