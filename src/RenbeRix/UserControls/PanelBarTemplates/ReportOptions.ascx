<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.ReportOptions" %>
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <div ID="RadCal" runat="server">
      </div>
    </ContentTemplate>
  </asp:UpdatePanel>
  <telerik:RadCalendar ID="RadCalendar1" runat="server" OnDayRender="RadCalendar1_DayRender" OnSelectionChanged="RadCalendar1_SelectionChanged" />
  <asp:LinkButton ID="ShowDateRange" runat="server" OnClick="ShowDateRange_Click" />
  <div ID="RadDatePicker" runat="server">
  </div>
  <table ID="Table1" runat="server">
  </table>
  <ev:GlobalizedLabel ID="GlobalizedLabel4" runat="server" />
  <telerik:RadDatePicker ID="RadStartDate" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
  <telerik:RadDatePicker ID="RadEndDate" runat="server" />
  <asp:LinkButton ID="ShowCalendar" runat="server" OnClick="ShowCalendar_Click" />
  <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
  <table ID="LegendTable" runat="server">
  </table>
  <tr ID="MaxRows" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblMaxRows" runat="server" />
  <asp:DropDownList ID="MaxRowsList" runat="server" />
  <tr ID="SortChoice" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblSortChoice" runat="server" />
  <asp:DropDownList ID="SortList" runat="server" />
  <tr ID="SortOrder" runat="server">
  </tr>
  <asp:DropDownList ID="SortOrderList" runat="server" />
  <tr ID="ChartChoice" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblChartChoice" runat="server" />
  <asp:DropDownList ID="ChartList" runat="server" />
  <tr ID="Value1" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblValue1" runat="server" />
  <asp:DropDownList ID="Value1List" runat="server" />
  <tr ID="Value2" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblValue2" runat="server" />
  <asp:DropDownList ID="Value2List" runat="server" />
  <tr ID="GroupBy" runat="server">
  </tr>
  <ev:GlobalizedLabel ID="lblGroupBy" runat="server" />
  <asp:DropDownList ID="GroupByList" runat="server" />
  <asp:Label ID="lblStartingGroupBy" runat="server" />
  <asp:Button ID="GenReportButton" runat="server" OnClick="GenReportButton_Click" />
