<%@ Page Language="C#" Inherits="RenbeRix.DomainAdmin.frmDomainStatistics" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="uc" TagName="CalendarDropDown" Src="~/UserControls/CalendarDropDown.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <uc:CalendarDropDown ID="calStartDate" runat="server" />
  <uc:CalendarDropDown ID="calEndDate" runat="server" />
  <asp:LinkButton ID="btnGetReport" runat="server" Text="Get Report" />
  <asp:DataGrid ID="dgAliasStats" runat="server" AutoGenerateColumns="false" ShowFooter="true">
    <Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgUserStats" runat="server" AutoGenerateColumns="false" ShowFooter="true">
    <Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgOtherStats" runat="server" AutoGenerateColumns="false" ShowFooter="true">
    <Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns>
  </asp:DataGrid>
  <asp:DataGrid ID="dgTotals" runat="server" AutoGenerateColumns="false" ShowFooter="true">
    <Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns>
  </asp:DataGrid>
  <asp:Label ID="lblUserChart" runat="server" />
  <asp:Label ID="lblAliasChart" runat="server" />
  <asp:Label ID="lblOtherChart" runat="server" />
  <asp:Label ID="lblTotalChart" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
</asp:Content>
