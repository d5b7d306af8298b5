<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmPasswordRequirements" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuPassReq" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:NumberCheckBoxSetting ID="txtPassLength" runat="server" />
        <hc:NumberCheckBoxSetting ID="txtPasswordExpiration" runat="server" />
        <hc:NumberSetting ID="txtBlockOutgoingSmtpGracePeriod" runat="server" />
        <hc:TextSetting ID="txtUserNotificationTimings" runat="server" />
        <hc:CheckBoxSetting ID="chkNumber" runat="server" />
        <hc:CheckBoxSetting ID="chkCapital" runat="server" />
        <hc:CheckBoxSetting ID="chkLower" runat="server" />
        <hc:CheckBoxSetting ID="chkSymbol" runat="server" />
        <hc:CheckBoxSetting ID="chkSameAsUsername" runat="server" />
        <hc:CheckBoxSetting ID="chkPasswordRequirements" runat="server" />
        <hc:CheckBoxSetting ID="chkEnablePasswordRetrieval" runat="server" />
        <hc:CheckBoxSetting ID="chkCommonPasswords" runat="server" />
        <hc:CheckBoxSetting ID="chkPreviousPasswords" runat="server" />
        <hc:CheckBoxSetting ID="chkAutoBlockOutgoingSmtp" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
