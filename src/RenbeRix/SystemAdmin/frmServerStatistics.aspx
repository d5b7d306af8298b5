<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmServerStatistics" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnGenericButton" runat="server" Text="Refresh" />
  <asp:Label ID="lblStartTime" runat="server" />
  <asp:Label ID="lblUpTime" runat="server" />
  <asp:DataGrid ID="dgMessages" runat="server" AutoGenerateColumns="false"><Columns><asp:BoundColumn DataField="Description" /><asp:BoundColumn DataField="ImapThreadCount" /><asp:BoundColumn DataField="PopThreadCount" /><asp:BoundColumn DataField="SmtpThreadCount" /><asp:BoundColumn DataField="RelayThreadCount" /><asp:BoundColumn DataField="SpoolMessageCount" /></Columns></asp:DataGrid>
</asp:Content>
