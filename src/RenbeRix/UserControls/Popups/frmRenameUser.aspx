<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.Popups.frmRenameUser" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="tempPassContainer" runat="server">
    <hc:TextSetting ID="lblUserName" runat="server" LabelResourceID="@UserName" ReadOnly="true" />
    <hc:TextSetting ID="txtNewUserName" runat="server" LabelResourceID="@NewUserName" RequiresValue="true" />
  </hc:SettingsContainer>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
