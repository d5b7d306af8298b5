<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmFolderAutoCleanAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:DropDownSetting ID="ddFolder" runat="server" />
        <hc:DropDownSetting ID="drpType" runat="server" AutoPostBack="true" />
        <hc:NumberSetting ID="txtDays" runat="server" />
        <hc:NumberSetting ID="txtBefore" runat="server" />
        <hc:NumberSetting ID="txtAfter" runat="server" />
        <hc:CheckBoxSetting ID="chkEnable" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
