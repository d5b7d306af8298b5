<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmCalendar" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cal" TagName="CalendarAll" Src="~/UserControls/Calendar/CalendarAll.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarDaily" Src="~/UserControls/Calendar/CalendarDaily.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarWeekly" Src="~/UserControls/Calendar/CalendarWeekly.ascx" %>
<%@ Register TagPrefix="cal" TagName="CalendarMonthly" Src="~/UserControls/Calendar/CalendarMonthly.ascx" %>
<%@ Register TagPrefix="rx" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
    <wc:MenuBar ID="menuCalendarSourceTitle" runat="server">
      <wc:MenuItem ID="menuCalendarSource" runat="server" ClientSideCommand="return false;" />
      <wc:MenuItem ID="menuTaskSource" runat="server" ClientSideCommand="return false;" />
      <wc:MenuItem ID="menuRoomSource" runat="server" ClientSideCommand="return false;" />
    </wc:MenuBar>
    <asp:HiddenField ID="hfSelectedCalendar" runat="server" />
    <wc:MenuBar ID="menuCalendar" runat="server">
      <wc:MenuItem ID="btnNewCalendarEvent" runat="server" ResourceID="@New" />
      <wc:MenuItem ID="gridButton" runat="server" Mode="Separator" />
      <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" ClientSideCommand="EditChecked(); return false;" />
      <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" Value="delete" />
      <wc:MenuItem ID="btnMove" runat="server" ResourceID="@Move" Value="move" ClientSideCommand="MoveChecked(); return false;" />
      <wc:MenuItem ID="menuCalendarActions" runat="server" ResourceID="@Actions" ClientSideCommand="return false;">
        <wc:MenuItem ID="menuAddToOutlook" runat="server" ResourceID="@AddToOutlook" />
        <wc:MenuItem ID="menuCalDAVUrl" runat="server" ResourceID="@CalDAV" ClientSideCommand="SpawnHyperWindow('../UserControls/Popups/frmCalDAVUrl.aspx', 500, 400); return false;" />
        <wc:MenuItem ID="menuImportICS" runat="server" ResourceID="@ImportICS" ClientSideCommand="SpawnHyperWindow('../UserControls/Popups/frmImportICS.aspx', 500, 300, UpdateGrid); return false;" />
        <wc:MenuItem ID="menuExportICS" runat="server" ResourceID="@ExportICS" Value="exportics" />
      </wc:MenuItem>
      <wc:MenuItem ID="menuCalView" runat="server" ResourceID="@View" ClientSideCommand="return false;">
        <wc:MenuItem ID="menuCalFilter" runat="server" ResourceID="@Filter" ClientSideCommand="return false;">
          <wc:MenuItem ID="menuCalFilterCategory" runat="server" ResourceID="@Category" ClientSideCommand="SpawnCategoryModal(); return false;" />
          <wc:MenuItem ID="menuCalFilterRecurring" runat="server" ResourceID="@Recurring" Value="showrecurring" />
          <wc:MenuItem ID="menuCalFilterAllDay" runat="server" ResourceID="@AllDay" Value="showallday" />
          <wc:MenuItem ID="menuSep2" runat="server" Mode="Separator" />
          <wc:MenuItem ID="menuCalFilterClear" runat="server" ResourceID="@Clear" Value="clear" />
        </wc:MenuItem>
        <wc:MenuItem ID="HyperMenuItem2" runat="server" ResourceID="@Options" ClientSideCommand="return false;">
          <wc:MenuItem ID="menuColumns" runat="server" ResourceID="@VisibleFields" ClientSideCommand="SpawnHyperWindow('../UserControls/Popups/frmGridSetup.aspx?type=calendar', 500, 500, UpdateGrid); return false;" />
          <wc:MenuItem ID="menuOverlay" runat="server" ResourceID="@OverlayCalendars" Value="overlaycalendars" />
        </wc:MenuItem>
      </wc:MenuItem>
      <wc:MenuItem ID="btnPrint" runat="server" ResourceID="@Print" Visible="false" ClientSideCommand="window.print(); return false;" />
    </wc:MenuBar>
    <wc:MenuBar ID="menuContextAddHolder" runat="server" style="display:none">
      <wc:MenuItem ID="menuNew2" runat="server" ResourceID="@New" ClientSideCommand="OpenNewMessage('Calendar/frmEvent.aspx', 800, 600); return false;" />
    </wc:MenuBar>
    <wc:MenuBar ID="menuContextHolder" runat="server" style="display:none">
      <wc:MenuItem ID="menuAccept" runat="server" ResourceID="@Accept" ClientSideCommand="EventPostBack('menuAccept'); return false;" />
      <wc:MenuItem ID="menuDecline" runat="server" ResourceID="@Decline" ClientSideCommand="EventPostBack('menuDecline'); return false;" />
      <wc:MenuItem ID="menuEdit" runat="server" ResourceID="@Edit" ClientSideCommand="OpenNewMessage(eventUrl, 800, 600); return false;" />
      <wc:MenuItem ID="menuView" runat="server" ResourceID="@View" ClientSideCommand="OpenNewMessage(eventUrl, 800, 600); return false;" />
      <wc:MenuItem ID="menuDelete" runat="server" ResourceID="@Delete" Value="delete" ClientSideCommand="EventPostBack('menuDelete'); return false;" />
      <wc:MenuItem ID="menuDeleteInstance" runat="server" ResourceID="@DeleteInstance" ClientSideCommand="EventPostBack('menuDeleteInstance'); return false;" />
      <wc:MenuItem ID="menuMove" runat="server" ResourceID="@Move" ClientSideCommand="PickCalendar(function () { EventPostBack('menuMove'); }); return false;" />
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
  <script type="text/javascript">
    function TabChanged(i) { __doPostBack('<%= lnkTabSelector.UniqueID %>', ['daily', 'weekly', 'monthly', 'all'][i]); }
    // A calendar, task list or room of the sources menu shows or hides its items (the page's Initialize call);
    // an event of the day, week or month view opens on a click, its right click opens the event menu.
    var eventUrl = '';
    function Initialize() {
      var bar = '<%= menuCalendarSourceTitle.ClientID %>';
      var clientPrefix = bar.replace(/menuCalendarSourceTitle$/, ''), namePrefix = '<%= menuCalendarSourceTitle.UniqueID %>'.replace(/menuCalendarSourceTitle$/, '');
      var items = document.getElementById(bar).querySelectorAll('li[data-value] > a');
      for (var i = 0; i < items.length; i++)
        items[i].onclick = function () { __doPostBack(namePrefix + this.parentNode.id.substring(clientPrefix.length), ''); return false; };
      var events = document.querySelectorAll('div[calurl]');
      for (var i = 0; i < events.length; i++)
        events[i].onclick = function () { OpenNewMessage(this.getAttribute('calurl'), 800, 600); };
      var menu = document.getElementById('<%= contextCalendar.ClientID %>');
      document.addEventListener('click', function () { menu.style.display = 'none'; });
      document.addEventListener('contextmenu', function (e) {
        var item = e.target.closest('[calurl]');
        if (!item) return;
        eventUrl = item.getAttribute('calurl');
        var query = {};
        eventUrl.substring(eventUrl.indexOf('?') + 1).split('&').forEach(function (p) { query[p.split('=')[0]] = decodeURIComponent(p.split('=')[1] || ''); });
        document.getElementById('<%= MenuID.ClientID %>').value = query.edit + '|' + query.user + '|' + query.cal;
        menu.style.left = e.pageX + 'px';
        menu.style.top = e.pageY + 'px';
        menu.style.display = 'block';
        e.preventDefault();
      });
    }
    // An item of the event menu posts with the event's address.
    function EventPostBack(item) {
      __doPostBack('<%= menuContextHolder.UniqueID %>'.replace(/menuContextHolder$/, item), eventUrl);
    }
    function UpdateGrid() { __doPostBack('<%= lnkUpdate.UniqueID %>', ''); }
    function DoubleClick(url) { OpenNewMessage(url, 800, 600); }
    function EditChecked() {
      var box = document.querySelector('tr[data-url] input[type=checkbox]:checked');
      if (box) DoubleClick(box.closest('tr').getAttribute('data-url'));
    }
    // The calendar picked on frmMoveEvent: the Move button takes the checked events of the list to it, the event
    // menu's Move the event of the menu.
    function PickCalendar(move) {
      SpawnHyperWindow('frmMoveEvent.aspx?popup=true', 350, 400, function (calendar) {
        if (calendar == null) return;
        document.getElementById('<%= hfSelectedCalendar.ClientID %>').value = calendar;
        move();
      });
    }
    function MoveChecked() { PickCalendar(function () { __doPostBack('<%= btnMove.UniqueID %>', ''); }); }
    function SpawnCategoryModal() {
      SpawnHyperWindow('frmCategoryFilter.aspx?popup=true', 400, 450, function (category) {
        if (category == null) return;
        document.getElementById('<%= hfCatFilter.ClientID %>').value = category;
        UpdateGrid();
      });
    }
  </script>
</asp:Content>
