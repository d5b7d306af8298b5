<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmGreyListingFilter" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:DropDownSetting ID="lstFilterType" runat="server" />
    <hc:DropDownSetting ID="lstCountryCodes" runat="server" />
    <hc:IPSetting ID="txtAddIPAddress" runat="server" />
    <hc:IPSettingRange ID="hcAddIPRange" runat="server" />
    <hc:TextSetting ID="txtDescription" runat="server" />
  </hc:SettingsContainer>
  <asp:UpdatePanel ID="UpdatePanel1" runat="server" />
</asp:Content>
