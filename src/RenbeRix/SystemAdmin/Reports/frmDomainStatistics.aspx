<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.Reports.frmDomainStatistics" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <rx:PopupCalendar ID="calStartDate" runat="server" />
  <rx:PopupCalendar ID="calStopDate" runat="server" />
  <asp:DropDownList ID="SortList" runat="server" />
  <asp:CheckBox ID="SortDescendingCheck" runat="server" />
  <rx:SkinTextImageButton ID="GetReportButton" runat="server" />
  <asp:ImageButton ID="btnGetStats" runat="server" Visible="false" />
  <asp:LinkButton ID="Imagebutton1" runat="server" Visible="false" />
  <table ID="ResultsTable" runat="server">
    <tr><td ID="ResultsCell" runat="server"><ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" /><asp:Image ID="imgChart" runat="server" /></td></tr>
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" /><ev:HoverGrid ID="HoverGridStats" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="DomainName" /><asp:BoundColumn DataField="BytesReceivedFriendly" /><asp:BoundColumn DataField="BytesSentFriendly" /><asp:BoundColumn DataField="MessagesReceived" /><asp:BoundColumn DataField="MessagesSent" /></Columns></ev:HoverGrid></td></tr>
  </table>
</asp:Content>
