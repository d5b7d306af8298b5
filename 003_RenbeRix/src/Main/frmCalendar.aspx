<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmCalendar" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cal" TagName="CalendarAll" Src="~/UserControls/Calendar/CalendarAll.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarDaily" Src="~/UserControls/Calendar/CalendarDaily.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarWeekly" Src="~/UserControls/Calendar/CalendarWeekly.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarMonthly" Src="~/UserControls/Calendar/CalendarMonthly.ascx" %>
<%@ Register TagPrefix="rx" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
    <wc:MenuBar ID="menuCalendarSourceTitle" runat="server">
      <wc:MenuItem ID="menuCalendarSource" runat="server" />
      <wc:MenuItem ID="menuTaskSource" runat="server" />
      <wc:MenuItem ID="menuRoomSource" runat="server" />
    </wc:MenuBar>
    <asp:HiddenField ID="hfSelectedCalendar" runat="server" />
    <wc:MenuBar ID="menuCalendar" runat="server">
      <wc:MenuItem ID="btnNewCalendarEvent" runat="server" />
      <wc:MenuItem ID="gridButton" runat="server" />
      <wc:MenuItem ID="btnEdit" runat="server" />
      <wc:MenuItem ID="btnDelete" runat="server" />
      <wc:MenuItem ID="btnMove" runat="server" />
      <wc:MenuItem ID="menuCalendarActions" runat="server">
        <wc:MenuItem ID="menuAddToOutlook" runat="server" />
        <wc:MenuItem ID="menuCalDAVUrl" runat="server" />
        <wc:MenuItem ID="menuImportICS" runat="server" />
        <wc:MenuItem ID="menuExportICS" runat="server" Value="exportics" />
      </wc:MenuItem>
      <wc:MenuItem ID="menuCalView" runat="server">
        <wc:MenuItem ID="menuCalFilter" runat="server">
          <wc:MenuItem ID="menuCalFilterCategory" runat="server" />
          <wc:MenuItem ID="menuCalFilterRecurring" runat="server" Value="showrecurring" />
          <wc:MenuItem ID="menuCalFilterAllDay" runat="server" Value="showallday" />
          <wc:MenuItem ID="menuSep2" runat="server" />
          <wc:MenuItem ID="menuCalFilterClear" runat="server" Value="clear" />
        </wc:MenuItem>
        <wc:MenuItem ID="HyperMenuItem2" runat="server">
          <wc:MenuItem ID="menuColumns" runat="server" />
          <wc:MenuItem ID="menuOverlay" runat="server" Value="overlaycalendars" />
        </wc:MenuItem>
      </wc:MenuItem>
      <wc:MenuItem ID="btnPrint" runat="server" />
    </wc:MenuBar>
    <wc:MenuBar ID="menuContextAddHolder" runat="server">
      <wc:MenuItem ID="menuNew2" runat="server" />
    </wc:MenuBar>
    <wc:MenuBar ID="menuContextHolder" runat="server">
      <wc:MenuItem ID="menuAccept" runat="server" />
      <wc:MenuItem ID="menuDecline" runat="server" />
      <wc:MenuItem ID="menuEdit" runat="server" />
      <wc:MenuItem ID="menuView" runat="server" />
      <wc:MenuItem ID="menuDelete" runat="server" />
      <wc:MenuItem ID="menuDeleteInstance" runat="server" />
      <wc:MenuItem ID="menuMove" runat="server" />
    </wc:MenuBar>
    <wc:MenuContext ID="contextCalendar" runat="server" />
    <wc:MenuContext ID="contextCalendarAdd" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <rx:SearchBar ID="searchBar" runat="server" />
  <asp:HiddenField ID="hfCatFilter" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="tsTabs" runat="server">
      <hc:HyperTabItem ID="tabDaily" runat="server" />
      <hc:HyperTabItem ID="tabWeekly" runat="server" />
      <hc:HyperTabItem ID="tabMonthly" runat="server" />
      <hc:HyperTabItem ID="tabAll" runat="server" />
    </hc:HyperTabStrip>
    <asp:LinkButton ID="lnkTabSelector" runat="server" />
    <ev:JavascriptIncludeControl ID="CommonScripts2" runat="server" />
    <div id="CalNavViewTable" runat="server">
      <hc:HyperButton ID="btnPrev" runat="server" />
      <hc:HyperButton ID="btnNext" runat="server" />
      <wc:DatePicker ID="DatePicker" runat="server" />
      <hc:HyperButton ID="btnGo" runat="server" />
      <hc:HyperButton ID="btnToday" runat="server" />
      <span id="lblDisplayText" runat="server"></span>
      <div id="CalDailyWeather" runat="server"><asp:Literal ID="litWeather" runat="server" /></div>
    </div>
    <cal:CalendarAll ID="calAll" runat="server" />
    <cal:CalendarDaily ID="calDaily" runat="server" />
    <cal:CalendarWeekly ID="calWeekly" runat="server" />
    <cal:CalendarMonthly ID="calMonthly" runat="server" />
    <asp:HiddenField ID="hfNewDate" runat="server" />
    <asp:LinkButton ID="lnkUpdate" runat="server" />
    <asp:HiddenField ID="MenuID" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">function TabChanged(i) { __doPostBack('<%= lnkTabSelector.UniqueID %>', ['daily', 'weekly', 'monthly', 'all'][i]); }</script>
</asp:Content>
