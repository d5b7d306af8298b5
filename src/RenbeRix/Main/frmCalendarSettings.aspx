<%@ Page Language="C#" Inherits="RenbeRix.Main.frmCalendarSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuCalendarSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="@Add" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmCalendarEdit.aspx', 525, 325, UpdateGrid); return false;" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" ClientSideCommand="EditChecked(); return false;" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
      <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="@Options" />
      <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="@Hours" />
      <hc:HyperTabItem ID="Tab3" runat="server" ResourceID="@Calendars" />
    </hc:HyperTabStrip>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="OptionsTab" runat="server">
      <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
        <hc:SettingsContainer ID="SettingsContainer1" runat="server">
          <hc:DropDownSetting ID="ddDefaultView" runat="server" LabelResourceID="Main.frmCalendarSettings_DefaultView" />
          <hc:DropDownSetting ID="ddAutoClean" runat="server" LabelResourceID="@CalendarAutoClean" />
          <hc:CheckBoxSetting ID="chkWeekendsWeekly" runat="server" LabelResourceID="Main.frmCalendarSettings_EnableWeekendsWeekly" />
          <hc:CheckBoxSetting ID="chkWeekendsMonthly" runat="server" LabelResourceID="Main.frmCalendarSettings_EnableWeekendsMonthly" />
          <hc:CheckBoxSetting ID="chkTaskStart" runat="server" LabelResourceID="Main.frmCalendarSettings_EnableTaskStart" />
          <hc:CheckBoxSetting ID="chkTaskDue" runat="server" LabelResourceID="Main.frmCalendarSettings_EnableTaskDue" />
          <hc:CheckBoxSetting ID="chkTaskHideComplete" runat="server" LabelResourceID="Main.frmCalendarSettings_HideCompleteTasks" />
          <hc:CheckBoxSetting ID="chkAddTentativeApps" runat="server" LabelResourceID="Main.frmCalendarSettings_AddInviteAsTentative" />
          <hc:TextCheckBoxSetting ID="txtZipCode" runat="server" LabelResourceID="Main.frmCalendarSettings_EnableWeather" />
        </hc:SettingsContainer>
      </ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
    <hc:HyperPageView ID="SetupTab" runat="server">
      <asp:UpdatePanel ID="UpdatePanel5" runat="server"><ContentTemplate>
        <hc:SettingsContainer ID="scBusinessHours" runat="server">
          <hc:TimeSetting ID="timeSunday" runat="server" />
          <hc:TimeSetting ID="timeMonday" runat="server" />
          <hc:TimeSetting ID="timeTuesday" runat="server" />
          <hc:TimeSetting ID="timeWednesday" runat="server" />
          <hc:TimeSetting ID="timeThursday" runat="server" />
          <hc:TimeSetting ID="timeFriday" runat="server" />
          <hc:TimeSetting ID="timeSaturday" runat="server" />
        </hc:SettingsContainer>
      </ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
    <hc:HyperPageView ID="CalendarsTab" runat="server">
      <asp:UpdatePanel ID="UpdatePanel4" runat="server"><ContentTemplate>
        <hc:HyperGrid ID="HyperGrid1" runat="server" />
        <asp:LinkButton ID="lnkRefresh" runat="server" />
      </ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
  </hc:HyperMultiPage>
  <wc:MenuContext ID="context" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">
    function UpdateGrid() { __doPostBack('<%= lnkRefresh.UniqueID %>', ''); }
    function DoubleClick(url) { SpawnHyperWindow(url, 525, 325, UpdateGrid); }
    function EditChecked() {
      var box = document.querySelector('tr[data-url] input[type=checkbox]:checked');
      if (box) DoubleClick(box.closest('tr').getAttribute('data-url'));
    }
  </script>
</asp:Content>
