<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.Popups.frmImportICS" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<%@ Register TagPrefix="uc" TagName="FileUploader" Src="~/UserControls/FileUploader.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server"><hc:DropDownSetting ID="CalendarListDropDown" runat="server" LabelResourceID="@Calendar" /></hc:SettingsContainer>
  <uc:FileUploader ID="Uploader" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Close" ClientSideScriptOnClick="ClosePopup(); return false;" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">function CloseIt() { ClosePopup(); }</script>
</asp:Content>
