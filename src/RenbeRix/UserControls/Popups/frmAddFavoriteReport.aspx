<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Popups.frmAddFavoriteReport" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="AddFavoriteButton" runat="server" OnClick="OKButton_Click" />
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="InjectScript" runat="server" />
  <hc:SettingsContainer runat="server">
    <hc:TextSetting ID="lblReportItemCont" runat="server" />
    <hc:TextSetting ID="txtName" runat="server" />
    <hc:DropDownSetting ID="drpDateRange" runat="server" />
    <hc:DropDownSetting ID="drpRows" runat="server" />
    <hc:DropDownSetting ID="drpSortBy" runat="server" />
    <hc:DropDownSetting ID="drpSortOrder" runat="server" />
    <hc:DropDownSetting ID="drpChart" runat="server" />
    <hc:DropDownSetting ID="drpValue1" runat="server" />
    <hc:DropDownSetting ID="drpValue2" runat="server" />
    <hc:DropDownSetting ID="drpGroupBy" runat="server" />
  </hc:SettingsContainer>
  <asp:Label ID="lblID" runat="server" />
</asp:Content>
