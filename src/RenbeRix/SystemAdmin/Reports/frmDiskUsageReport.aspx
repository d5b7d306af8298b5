<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.Reports.frmDiskUsageReport" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <table ID="SettingsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" /><asp:DropDownList ID="SortList" runat="server" /><asp:CheckBox ID="SortDescendingCheck" runat="server" />
      <rx:SkinTextImageButton ID="GetReportButton" runat="server" /><asp:LinkButton ID="btnGetReport" runat="server" Visible="false" /></td></tr>
  </table>
  <table ID="ResultsTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" /><asp:Image ID="imgChart" runat="server" /></td></tr>
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" /><ev:HoverGrid ID="HoverGridStats" runat="server" ShowFooter="true"><Columns><asp:BoundColumn DataField="rank" /><asp:BoundColumn DataField="DomainName" /><asp:BoundColumn DataField="SpaceUsedFriendly" /></Columns></ev:HoverGrid></td></tr>
  </table>
</asp:Content>
