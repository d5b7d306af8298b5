<%@ Page Language="C#" Inherits="RenbeRix.Main.frmTrustedSender" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer" runat="server">
    <hc:MultiLineTextSetting ID="ValueSetting" runat="server" LabelResourceID="@TrustedSender" />
  </hc:SettingsContainer>
</asp:Content>
