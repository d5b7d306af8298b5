<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmAddRss" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="SaveNewFeed" runat="server" ResourceIDGlobal="Save" OnClick="SaveNewFeed_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:DropDownSetting ID="ddFolders" runat="server" LabelResourceID="@Folder" />
    <hc:TextSetting ID="NewFeedName" runat="server" LabelResourceID="@Name" RequiresValue="true" />
    <hc:TextSetting ID="NewFeedURL" runat="server" LabelResourceID="@URL" RequiresValue="true" />
  </hc:SettingsContainer>
</asp:Content>
