<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmManageDomains" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnAddNewDomain" runat="server" Text="Add domain" OnClick="btnAddNewDomain_Click" />
  <asp:Label ID="Label1" runat="server" Text="Server" />
  <asp:DropDownList ID="lstServers" runat="server"><asp:ListItem>localhost</asp:ListItem></asp:DropDownList>
  <asp:Label ID="Label2" runat="server" Text="Search" />
  <asp:TextBox ID="txtSearch" runat="server" />
  <asp:Label ID="Label3" runat="server" Text="Rows" />
  <asp:DropDownList ID="lstRows" runat="server">
    <asp:ListItem>25</asp:ListItem>
    <asp:ListItem>50</asp:ListItem>
    <asp:ListItem>100</asp:ListItem>
    <asp:ListItem Value="0">All</asp:ListItem>
  </asp:DropDownList>
  <asp:LinkButton ID="btnGo" runat="server" Text="Go" />
  <asp:DataGrid ID="dgResults" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnItemCommand="dgResults_ItemCommand">
    <Columns>
      <asp:TemplateColumn HeaderText="Domain"><ItemTemplate><asp:HyperLink runat="server" Text='<%# Eval("name") %>' NavigateUrl='<%# "frmManageDomains.aspx?ImpersonateDomain=" + Eval("name") %>' Target="newdomainwindow" /></ItemTemplate></asp:TemplateColumn>
      <asp:TemplateColumn><ItemTemplate><asp:HyperLink runat="server" Text="Edit" NavigateUrl='<%# "frmAddEditDomain.aspx?domain=" + Eval("name") %>' /> <asp:HyperLink runat="server" Text="Delete" NavigateUrl='<%# "frmManageDomains.aspx?deletedomain=" + Eval("name") %>' /></ItemTemplate></asp:TemplateColumn>
      <asp:TemplateColumn><ItemTemplate>
        <asp:DropDownList runat="server">
          <asp:ListItem Value="DomainAdmin/frmUserAdministration.aspx">Users</asp:ListItem>
          <asp:ListItem Value="DomainAdmin/frmAliasAdministration.aspx">Aliases</asp:ListItem>
          <asp:ListItem Value="main/frmViewAllFolders.aspx">Mail</asp:ListItem>
        </asp:DropDownList>
        <asp:LinkButton runat="server" Text="Go" CommandArgument='<%# Eval("name") %>' OnCommand="btnDoAction_Command" />
      </ItemTemplate></asp:TemplateColumn>
    </Columns>
  </asp:DataGrid>
  <rx:YesNoDialog ID="ucYesNo" runat="server" Visible="false" />
</asp:Content>
