<%@ Page Language="C#" Inherits="RenbeRix.DomainAdmin.frmDomainBandwidth" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
  <rx:PopupCalendar ID="calStartDate" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
  <rx:PopupCalendar ID="calEndDate" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
  <asp:DropDownList ID="SortList" runat="server" />
  <asp:CheckBox ID="SortDescendingCheck" runat="server" />
  <rx:SkinTextImageButton ID="GetReportButton" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel7" runat="server" />
  <ev:CustomPageTitle ID="Custompagetitle2" runat="server" />
  <table ID="summarytable" runat="server">
    <tr><td><ev:HoverGrid ID="HoverGridTotals" runat="server" ShowFooter="true"><Columns><asp:TemplateColumn /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /></Columns></ev:HoverGrid></td></tr>
  </table>
  <table ID="UserStatsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" /></td></tr>
    <tr><td ID="UserChartCell" runat="server"><asp:Image ID="imgUserChart" runat="server" /></td></tr>
    <tr><td><ev:HoverGrid ID="HoverGridUser" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /></Columns></ev:HoverGrid></td></tr>
  </table>
  <table ID="AliasStatsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" /></td></tr>
    <tr><td ID="AliasChartCell" runat="server"><asp:Image ID="imgAliasChart" runat="server" /></td></tr>
    <tr><td><ev:HoverGrid ID="HoverGridAlias" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /></Columns></ev:HoverGrid></td></tr>
  </table>
  <table ID="OtherStatsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" /></td></tr>
    <tr><td ID="OtherChartCell" runat="server"><asp:Image ID="imgOtherChart" runat="server" /></td></tr>
    <tr><td><ev:HoverGrid ID="HoverGridOther" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /></Columns></ev:HoverGrid></td></tr>
  </table>
</asp:Content>
