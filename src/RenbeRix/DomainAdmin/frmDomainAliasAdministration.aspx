<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainAliasAdministration" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:ListBox ID="lbDomainAliases" runat="server" />
  <wc2:ValidatedTextBox ID="txtAddDomainAlias" runat="server" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
</asp:Content>
