<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmStoredFile" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuStoredFile" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="btnCancel" runat="server" ResourceID="@Cancel" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="settingsStoredFile" runat="server">
    <hc:TextSetting ID="txtFileName" runat="server" LabelResourceID="@Filename" />
    <hc:CheckBoxSetting ID="chkPublic" runat="server" />
    <hc:TextSetting ID="txtPassword" runat="server" />
    <hc:TextSetting ID="txtPublicUrl" runat="server" ReadOnly="true" />
  </hc:SettingsContainer>
</asp:Content>
