<%@ Page Language="C#" Inherits="RenbeRix.Main.frmViewAllFolders" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnAddFolder" runat="server" Text="Add Folder" OnClientClick="location.href='frmAddFolder.aspx'; return false;" />
  <asp:LinkButton ID="btnRename" runat="server" Text="Rename" Visible="false" />
  <asp:LinkButton ID="btnDeleteSelectedFolders" runat="server" Text="Delete" Visible="false" />
  <asp:LinkButton ID="btnRefresh" runat="server" Text="Refresh" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:DropDownList ID="lstSearchType" runat="server" />
  <asp:TextBox ID="txtSearchString" runat="server" />
  <asp:LinkButton ID="btnSearch" runat="server" Text="Search" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:Label ID="lblMessage" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
  <asp:DataGrid ID="dgFolders" runat="server" AutoGenerateColumns="false" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:HyperLinkColumn HeaderText="Folder" DataTextField="name" DataNavigateUrlField="encName" DataNavigateUrlFormatString="frmMessages.aspx?folder={0}" SortExpression="name" />
      <asp:BoundColumn HeaderText="Unread" DataField="unread" SortExpression="unread" />
      <asp:BoundColumn HeaderText="Messages" DataField="totalmessages" SortExpression="totalmessages" />
      <asp:BoundColumn HeaderText="Size" DataField="sizefriendlystring" SortExpression="size" />
      <asp:BoundColumn DataField="size" Visible="false" />
      <asp:HyperLinkColumn Text="Rename" DataNavigateUrlField="encName" DataNavigateUrlFormatString="frmRenameFolder.aspx?folder={0}" />
      <asp:HyperLinkColumn Text="Delete" DataNavigateUrlField="encName" DataNavigateUrlFormatString="frmViewAllFolders.aspx?deletefolder={0}" />
      <asp:BoundColumn DataField="name" Visible="false" />
    </Columns>
  </asp:DataGrid>
  <asp:Label ID="lblSpaceUsed" runat="server" />
</asp:Content>
