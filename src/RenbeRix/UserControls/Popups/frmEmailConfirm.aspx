<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmEmailConfirm" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="ConfirmButton" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="InjectScript" runat="server" />
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:SettingsHeader ID="lblConfirm" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
