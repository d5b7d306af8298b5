<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmSystemDomainStatistics" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="uc" TagName="CalendarDropDown" Src="~/UserControls/CalendarDropDown.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <uc:CalendarDropDown ID="calStartDate" runat="server" />
  <uc:CalendarDropDown ID="calEndDate" runat="server" />
  <asp:LinkButton ID="btnGetReport" runat="server" Text="Get Report" />
  <asp:ImageButton ID="btnGetStats" runat="server" Visible="false" />
  <asp:LinkButton ID="Imagebutton1" runat="server" Visible="false" />
  <asp:Label ID="lblChart" runat="server" />
  <asp:DataGrid ID="dgOutput" runat="server" AutoGenerateColumns="false" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="DomainName" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns></asp:DataGrid>
  <asp:DataGrid ID="dgResult" runat="server" />
  <asp:DataGrid ID="testGrid" runat="server" />
  <asp:Panel ID="pnlFooter" runat="server"><asp:Label ID="lblTotalsOutput" runat="server" /></asp:Panel>
</asp:Content>
