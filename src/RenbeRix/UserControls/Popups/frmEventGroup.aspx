<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.Popups.frmEventGroup" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server"><hc:TextSetting ID="txtName" runat="server" LabelResourceID="@EventGroup" RequiresValue="true" /></hc:SettingsContainer>
</asp:Content>
