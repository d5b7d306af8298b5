<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.Reports.frmServerStatistics" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <table ID="toptable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" /><asp:DropDownList ID="AutoRefreshBox" runat="server" AutoPostBack="true" />
      <rx:SkinTextImageButton ID="RefreshTextImageButton" runat="server" /><rx:SkinTextImageButton ID="GetReportButton" runat="server" /><asp:LinkButton ID="btnGenericButton" runat="server" Visible="false" /></td></tr>
  </table>
  <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" /><asp:Label ID="lblStartTime" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" /><asp:Label ID="lblUpTime" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
  <ev:HoverGrid ID="HoverGridMessages" runat="server"><Columns><asp:BoundColumn DataField="Description" /><asp:BoundColumn DataField="DeliveryCount" /></Columns></ev:HoverGrid>
  <ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" /><ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" /><ev:GlobalizedLabel ID="Globalizedlabel1df" runat="server" />
  <ev:HoverGrid ID="HoverGridThreads" runat="server"><Columns><asp:BoundColumn DataField="Description" /><asp:BoundColumn DataField="ImapThreadCount" /><asp:BoundColumn DataField="PopThreadCount" /><asp:BoundColumn DataField="SmtpThreadCount" /><asp:BoundColumn DataField="RelayThreadCount" /><asp:BoundColumn DataField="LdapThreadCount" /><asp:BoundColumn DataField="SpoolMessageCount" /></Columns></ev:HoverGrid>
  <ev:GlobalizedLabel ID="Globalizedlabel7" runat="server" /><asp:Literal ID="ThreadsChart" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
  <table ID="tblVirusStats" runat="server"><tr><td></td></tr></table>
</asp:Content>
