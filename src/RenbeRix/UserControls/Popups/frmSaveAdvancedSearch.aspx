<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmSaveAdvancedSearch" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer" runat="server">
    <hc:TextSetting ID="NameSetting" runat="server" LabelResourceID="@Name" RequiresValue="true" />
  </hc:SettingsContainer>
</asp:Content>
