<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmBinding" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnDelete" runat="server" />
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="lnkRefresh" runat="server" />
  <ev:WarningMessage ID="IPDoesNotExistWarningMessage" runat="server" />
  <hc:SettingsContainer ID="scIP" runat="server">
    <hc:TextSetting ID="lblIP" runat="server" />
    <hc:TextSetting ID="txtDescription" runat="server" />
  </hc:SettingsContainer>
  <hc:SettingsContainer ID="scCheckAllPorts" runat="server">
    <hc:CheckBoxSetting ID="chkAll" runat="server" />
  </hc:SettingsContainer>
  <hc:SettingsContainer ID="scPorts" runat="server">
    <hc:CheckBoxListSetting ID="chklstPorts" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
