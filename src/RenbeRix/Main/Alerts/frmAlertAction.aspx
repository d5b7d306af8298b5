<%@ Page Language="C#" Inherits="RenbeRix.Main.Alerts.frmAlertAction" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="ActionsTable" runat="server">
    <hc:DropDownSetting ID="ddAction" runat="server" AutoPostBack="true" />
    <hc:DropDownSetting ID="ddlFrequency" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
