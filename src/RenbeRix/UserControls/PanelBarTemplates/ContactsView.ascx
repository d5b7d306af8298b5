<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.PanelBarTemplates.ContactsView" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<wc:MenuBar ID="menuContactsSourceTitle" runat="server">
  <wc:MenuItem ID="menuContactsSource" runat="server" ClientSideCommand="return false;" />
</wc:MenuBar>
<asp:Label ID="lblCount" runat="server" />
<wc:MenuBar ID="menuContacts" runat="server">
  <wc:MenuItem ID="btnNew" runat="server" ResourceID="@New" />
  <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" Value="delete" />
  <wc:MenuItem ID="menuContactsActions" runat="server" ResourceID="@Actions" ClientSideCommand="return false;">
    <wc:MenuItem ID="menuSelectAll" runat="server" ResourceID="@SelectAll" />
    <wc:MenuItem ID="menuDelete" runat="server" ResourceID="@Delete" />
    <wc:MenuItem ID="menuEmailSelected" runat="server" ResourceID="@EmailSelected" Value="emailselected" />
    <wc:MenuItem ID="menuSendVCards" runat="server" ResourceID="@SendVCards" Value="sendvcards" />
    <wc:MenuItem ID="menuAddToOutlook" runat="server" ResourceID="@AddToOutlook" />
    <wc:MenuItem ID="menuImportExport" runat="server" ResourceID="@ImportExport" ClientSideCommand="return false;">
      <wc:MenuItem ID="menuImport" runat="server" ResourceID="@Import" Value="import" />
      <wc:MenuItem ID="menuExport" runat="server" ResourceID="@ExportVCard" Value="export" />
      <wc:MenuItem ID="menuExportAll" runat="server" ResourceID="@ExportAllVCards" Value="exportall" />
      <wc:MenuItem ID="menuExportCSV" runat="server" ResourceID="@ExportCSV" Value="exportcsv" />
      <wc:MenuItem ID="menuExportCSVAll" runat="server" ResourceID="@ExportAllCSV" Value="exportcsvall" />
    </wc:MenuItem>
  </wc:MenuItem>
  <wc:MenuItem ID="menuContactsViews" runat="server" ResourceID="@View" ClientSideCommand="return false;">
    <wc:MenuItem ID="menuFilter" runat="server" ResourceID="@Filter" ClientSideCommand="return false;">
      <wc:MenuItem ID="menuContactsFilterCategory" runat="server" ResourceID="@Category" />
      <wc:MenuItem ID="menuFilterSep" runat="server" Mode="Separator" />
      <wc:MenuItem ID="menuContactsFilterClear" runat="server" ResourceID="@Clear" Value="clear" />
    </wc:MenuItem>
    <wc:MenuItem ID="menuSort" runat="server" ResourceID="@Sort" ClientSideCommand="return false;">
      <wc:MenuItem ID="menuAsc" runat="server" ResourceID="@Ascending" Value="sortasc" Mode="CheckBox" Checkgroup="order" />
      <wc:MenuItem ID="menuDesc" runat="server" ResourceID="@Descending" Value="sortdesc" Mode="CheckBox" Checkgroup="order" />
      <wc:MenuItem ID="menuSortSep" runat="server" Mode="Separator" />
      <wc:MenuItem ID="menuName" runat="server" ResourceID="@Name" Value="sortdisplayname" Mode="CheckBox" Checkgroup="field" />
      <wc:MenuItem ID="menuEmail" runat="server" ResourceID="@Email" Value="sortemail" Mode="CheckBox" Checkgroup="field" />
      <wc:MenuItem ID="menuCompany" runat="server" ResourceID="@Company" Value="sortcompany" Mode="CheckBox" Checkgroup="field" />
    </wc:MenuItem>
    <wc:MenuItem ID="menuViewSep" runat="server" Mode="Separator" />
    <wc:MenuItem ID="menuVisibleFields" runat="server" ResourceID="@VisibleFields" />
    <wc:MenuItem ID="menuOverlay" runat="server" ResourceID="@OverlayContacts" Value="overlaycontacts" Mode="CheckBox" />
  </wc:MenuItem>
</wc:MenuBar>
<wc:MenuContext ID="contextContacts" runat="server" />
<uc:SearchBar ID="searchBarContacts" runat="server" />
<asp:LinkButton ID="lnkFilter" runat="server" />
<div id="ShareInfo" runat="server"></div>
<asp:HiddenField ID="hfCatFilter" runat="server" />
<hc:SuperHyperGrid ID="grdContacts" runat="server" />
<ev:ScriptBlock ID="ScriptBlock1" runat="server">
function NavPreviewPane(url) { UpdateFrame(url); }
function UpdateGrid() { __doPostBack('<%= lnkFilter.UniqueID %>', ''); }
function DoubleClick(url) { OpenNewMessage(url, 800, 725); }
function DoDelete() { <%= btnDelete.GetDeleteScriptName() %>(); }
function CheckRows(on) { var boxes = document.getElementById('<%= grdContacts.ClientID %>').querySelectorAll('input[type=checkbox]'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = on; }
function SelectAll() { CheckRows(true); }
function DeSelectAll() { CheckRows(false); }
function ShowColumnSelector() { SpawnHyperWindow(VR + 'UserControls/Popups/frmGridSetup.aspx?type=contacts', 500, 500, UpdateGrid); }
function SpawnCategoryModal() {
  SpawnHyperWindow(VR + 'Main/frmCategoryFilter.aspx?popup=true', 400, 450, function (category) {
    if (category == null) return;
    document.getElementById('<%= hfCatFilter.ClientID %>').value = category;
    __doPostBack('<%= lnkFilter.UniqueID %>', '');
  });
}
</ev:ScriptBlock>
