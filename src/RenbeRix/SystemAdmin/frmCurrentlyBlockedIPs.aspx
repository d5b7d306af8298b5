<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmCurrentlyBlockedIPs" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnRefresh" runat="server" Text="Refresh" />
  <asp:DataGrid ID="dgSMTP" runat="server" AutoGenerateColumns="false" ShowFooter="true" AllowSorting="true" Caption="SMTP">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" SortExpression="ip" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" SortExpression="count" />
      <asp:HyperLinkColumn Text="remove" DataNavigateUrlField="ip" DataNavigateUrlFormatString="frmCurrentlyBlockedIPs.aspx?servertype=smtp&amp;remove={0}" />
    </Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgPOP" runat="server" AutoGenerateColumns="false" ShowFooter="true" AllowSorting="true" Caption="POP3">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" SortExpression="ip" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" SortExpression="count" />
      <asp:HyperLinkColumn Text="remove" DataNavigateUrlField="ip" DataNavigateUrlFormatString="frmCurrentlyBlockedIPs.aspx?servertype=pop&amp;remove={0}" />
    </Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgIMAP" runat="server" AutoGenerateColumns="false" ShowFooter="true" AllowSorting="true" Caption="IMAP">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" SortExpression="ip" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" SortExpression="count" />
      <asp:HyperLinkColumn Text="remove" DataNavigateUrlField="ip" DataNavigateUrlFormatString="frmCurrentlyBlockedIPs.aspx?servertype=imap&amp;remove={0}" />
    </Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgSmtpSender" runat="server" AutoGenerateColumns="false" ShowFooter="true" Caption="Senders">
    <Columns>
      <asp:BoundColumn DataField="sender" HeaderText="Sender" />
      <asp:HyperLinkColumn Text="remove" DataNavigateUrlField="sender" DataNavigateUrlFormatString="frmCurrentlyBlockedIPs.aspx?removeSender={0}" />
    </Columns>
  </asp:DataGrid>
</asp:Content>
