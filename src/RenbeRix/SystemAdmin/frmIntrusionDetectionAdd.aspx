<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmIntrusionDetectionAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="tblAdd" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:DropDownSetting ID="ddAbuseDetectionTypes" runat="server" AutoPostBack="true" />
        <hc:DropDownSetting ID="ddServiceType" runat="server" />
        <hc:DropDownSetting ID="ddActionType" runat="server" />
        <hc:NumberSetting ID="txtTimeFrame" runat="server" />
        <hc:NumberSetting ID="txtTriggerItemCount" runat="server" />
        <hc:NumberSetting ID="txtBlockTime" runat="server" />
        <hc:TextSetting ID="txtNotifyEmail" runat="server" />
        <hc:TextSetting ID="txtDescription" runat="server" />
      </hc:SettingsContainer>
      <asp:Label ID="lblHiddenID" runat="server" style="display:none" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
