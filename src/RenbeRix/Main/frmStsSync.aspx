<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmStsSync" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnSavePopup" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtDescription" runat="server" LabelResourceID="@Description" />
    <hc:TextSetting ID="lblRemindersRssLink" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
