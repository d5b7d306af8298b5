<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.TasksView" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<wc:MenuBar ID="menuTasksSourceTitle" runat="server">
  <wc:MenuItem ID="menuTasksSource" runat="server" ClientSideCommand="return false;" />
</wc:MenuBar>
<asp:Label ID="lblCount" runat="server" />
<wc:MenuBar ID="menuTasks" runat="server">
  <wc:MenuItem ID="btnNewTask" runat="server" ResourceID="@New" />
  <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" Value="delete" />
  <wc:MenuItem ID="menuActions" runat="server" ResourceID="@Actions" ClientSideCommand="return false;">
    <wc:MenuItem ID="menuSelectAll" runat="server" ResourceID="@SelectAll" />
    <wc:MenuItem ID="menuDelete" runat="server" ResourceID="@Delete" />
    <wc:MenuItem ID="menuAddToOutlook" runat="server" ResourceID="@AddToOutlook" />
  </wc:MenuItem>
  <wc:MenuItem ID="menuView" runat="server" ResourceID="@View" ClientSideCommand="return false;">
    <wc:MenuItem ID="menuFilter" runat="server" ResourceID="@Filter" ClientSideCommand="return false;">
      <wc:MenuItem ID="menuTasksFilterCategory" runat="server" ResourceID="@Category" />
      <wc:MenuItem ID="menuTasksFilterCompleted" runat="server" ResourceID="@Completed" Value="showcompleted" />
      <wc:MenuItem ID="menuTasksFilterIncomplete" runat="server" ResourceID="@Incomplete" Value="showincomplete" />
      <wc:MenuItem ID="menuSep2" runat="server" Mode="Separator" />
      <wc:MenuItem ID="menuTasksFilterClear" runat="server" ResourceID="@Clear" Value="clear" />
    </wc:MenuItem>
    <wc:MenuItem ID="menuSort" runat="server" ResourceID="@Sort" ClientSideCommand="return false;">
      <wc:MenuItem ID="menuTasksSortAsc" runat="server" ResourceID="@Ascending" Value="sortasc" Mode="CheckBox" Checkgroup="order" />
      <wc:MenuItem ID="menuTasksSortDesc" runat="server" ResourceID="@Descending" Value="sortdesc" Mode="CheckBox" Checkgroup="order" />
      <wc:MenuItem ID="menuSep1" runat="server" Mode="Separator" />
      <wc:MenuItem ID="menuTasksSortText" runat="server" ResourceID="@Subject" Value="sortsubject" Mode="CheckBox" Checkgroup="field" />
      <wc:MenuItem ID="menuTasksSortDue" runat="server" ResourceID="@DueDate" Value="sortdue" Mode="CheckBox" Checkgroup="field" />
      <wc:MenuItem ID="menuTasksSortPercent" runat="server" ResourceID="@PercentComplete" Value="sortpercent" Mode="CheckBox" Checkgroup="field" />
      <wc:MenuItem ID="menuTasksSortPriority" runat="server" ResourceID="@Priority" Value="sortpriority" Mode="CheckBox" Checkgroup="field" />
    </wc:MenuItem>
    <wc:MenuItem ID="menuViewSeparator" runat="server" Mode="Separator" />
    <wc:MenuItem ID="menuColumns" runat="server" ResourceID="@VisibleFields" ClientSideCommand="SpawnHyperWindow(VR + 'UserControls/Popups/frmGridSetup.aspx?type=tasks', 500, 500, UpdateGrid); return false;" />
    <wc:MenuItem ID="menuOverlay" runat="server" ResourceID="@OverlayTasks" Value="overlaytasks" Mode="CheckBox" />
  </wc:MenuItem>
</wc:MenuBar>
<wc:MenuContext ID="contextTasks" runat="server" />
<uc:SearchBar ID="searchBarTasks" runat="server" />
<asp:LinkButton ID="lnkFilter" runat="server" />
<div id="ShareInfo" runat="server"></div>
<asp:HiddenField ID="hfCatFilter" runat="server" />
<hc:SuperHyperGrid ID="grdTasks" runat="server" />
<ev:ScriptBlock ID="ScriptBlock1" runat="server">
function NavPreviewPane(url) { UpdateFrame(url); }
function UpdateGrid() { __doPostBack('<%= lnkFilter.UniqueID %>', ''); }
function DoubleClick(url) { OpenNewMessage(url, 800, 600); }
function SelectAll() { var boxes = document.getElementById('<%= grdTasks.ClientID %>').querySelectorAll('input[type=checkbox]'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = true; }
function SpawnCategoryModal() {
  SpawnHyperWindow(VR + 'Main/frmCategoryFilter.aspx?popup=true', 400, 450, function (category) {
    if (category == null) return;
    document.getElementById('<%= hfCatFilter.ClientID %>').value = category;
    __doPostBack('<%= lnkFilter.UniqueID %>', '');
  });
}
</ev:ScriptBlock>
