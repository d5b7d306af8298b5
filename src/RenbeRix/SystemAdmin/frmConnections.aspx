<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmConnections" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnRefresh" runat="server" Text="Refresh" />
  <asp:DataGrid ID="dgSmtp" runat="server" AutoGenerateColumns="false" ShowFooter="true" Caption="SMTP">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" />
    </Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgPOP" runat="server" AutoGenerateColumns="false" ShowFooter="true" Caption="POP3">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" />
    </Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgIMAP" runat="server" AutoGenerateColumns="false" ShowFooter="true" Caption="IMAP">
    <Columns>
      <asp:BoundColumn DataField="ip" HeaderText="IP" />
      <asp:BoundColumn DataField="count" HeaderText="Connections" />
    </Columns>
  </asp:DataGrid>
</asp:Content>
