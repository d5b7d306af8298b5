<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.Popups.frmManageTempPassword" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="tempPassContainer" runat="server">
    <hc:TextSetting ID="lblTempPassword" runat="server" LabelResourceID="@TempPassword" ReadOnly="true" />
    <hc:TextSetting ID="lblTempPasswordExp" runat="server" LabelResourceID="@Expires" ReadOnly="true" />
  </hc:SettingsContainer>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnGenerate" runat="server" ResourceIDGlobal="Generate" />
  <ev:ButtonBarIcon ID="btnRevoke" runat="server" ResourceIDGlobal="Revoke" />
  <ev:ButtonBarIcon ID="btnExtend" runat="server" ResourceIDGlobal="Extend" />
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="Close" ClientSideScriptOnClick="ClosePopup();" />
</asp:Content>
