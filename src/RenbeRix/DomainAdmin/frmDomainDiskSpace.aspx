<%@ Page Language="C#" Inherits="RenbeRix.DomainAdmin.frmDomainDiskSpace" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
  <asp:DropDownList ID="SortList" runat="server" />
  <rx:SkinTextImageButton ID="GetReportButton" runat="server" />
  <table ID="UserStatsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" /></td></tr>
    <tr><td ID="UserChartCell" runat="server"><asp:Image ID="imgUserChart" runat="server" /></td></tr>
    <tr><td><ev:HoverGrid ID="HoverGridUser" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns></ev:HoverGrid></td></tr>
  </table>
</asp:Content>
