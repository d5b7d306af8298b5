<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupCopyArchiveMessagesToMailbox" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtDestMailbox" runat="server" LabelResourceID="@EmailAddress" RequiresValue="true" />
    <hc:TextSetting ID="txtDestFolder" runat="server" LabelResourceID="@Folder" RequiresValue="true" />
  </hc:SettingsContainer>
</asp:Content>
