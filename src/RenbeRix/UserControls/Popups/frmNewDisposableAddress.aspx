<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.Popups.frmNewDisposableAddress" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Timer ID="UpdateTimer" runat="server" Enabled="false" />
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:DropDownSetting ID="drpFolderParent" runat="server" LabelResourceID="@Folder" />
    <hc:NumberSetting ID="numTime" runat="server" LabelResourceID="@Hours" />
    <hc:TextSetting ID="txtDisposableAddress" runat="server" LabelResourceID="@DisposableAddress" ReadOnly="true" Visible="false" />
    <asp:TableRow ID="timeLabel" runat="server" Visible="false">
      <asp:TableCell ID="labelCell" runat="server" />
      <asp:TableCell><span id="timeRemaining" runat="server" visible="false"></span></asp:TableCell>
    </asp:TableRow>
  </hc:SettingsContainer>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="NextButton" runat="server" ResourceIDGlobal="Next" />
  <ev:ButtonBarIcon ID="RevokeButton" runat="server" ResourceIDGlobal="Revoke" Visible="false" />
  <ev:ButtonBarIcon ID="ExtendTimeButton" runat="server" ResourceIDGlobal="Extend" Visible="false" />
</asp:Content>
