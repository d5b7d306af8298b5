<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Sharing.frmMappedFolder" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMappedShare" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="btnCancel" runat="server" ResourceID="@Cancel" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="settingsMappedShare" runat="server">
    <hc:TextSetting ID="lblFolderType" runat="server" LabelResourceID="@Type" ReadOnly="true" />
    <hc:TextSetting ID="lblFolderUsername" runat="server" LabelResourceID="@Owner" ReadOnly="true" />
    <hc:TextSetting ID="lblFolderOriginalName" runat="server" LabelResourceID="@Resource" ReadOnly="true" />
    <hc:TextSetting ID="lblFolderAccess" runat="server" LabelResourceID="@Access" ReadOnly="true" />
    <hc:TextSetting ID="txtFolderFriendlyName" runat="server" LabelResourceID="@Name" />
  </hc:SettingsContainer>
</asp:Content>
