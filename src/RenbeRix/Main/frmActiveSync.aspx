<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmActiveSync" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnSavePopup" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtName" runat="server" LabelResourceID="@Name" />
    <hc:TextSetting ID="txtLastSyncDate" runat="server" LabelResourceID="@LastSync" />
    <hc:TextSetting ID="txtDeviceID" runat="server" LabelResourceID="@DeviceID" />
    <hc:TextSetting ID="txtUserAgent" runat="server" LabelResourceID="@UserAgent" />
  </hc:SettingsContainer>
</asp:Content>
