<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmRemoteWipeConfirm" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:WarningMessage ID="InternalUseWarning" runat="server" />
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:PasswordSetting ID="ConfirmPassword" runat="server" LabelResourceID="@Password" />
  </hc:SettingsContainer>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="OkButton" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
