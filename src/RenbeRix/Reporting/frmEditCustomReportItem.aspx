<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmEditCustomReportItem" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" OnClick="CancelIcon_Click" />
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" OnClick="SaveIcon_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:DropDownSetting ID="drpReportItem" runat="server" OnSelectedIndexChanged="drpReportItem_SelectedIndexChanged" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:TextSetting ID="txtName" runat="server" />
  <hc:DropDownSetting ID="drpDateRange" runat="server" />
  <hc:DropDownSetting ID="drpRows" runat="server" />
  <hc:DropDownSetting ID="drpSortBy" runat="server" />
  <hc:DropDownSetting ID="drpSortOrder" runat="server" />
  <hc:DropDownSetting ID="drpChart" runat="server" />
  <hc:DropDownSetting ID="drpValue1" runat="server" />
  <hc:DropDownSetting ID="drpValue2" runat="server" />
  <hc:DropDownSetting ID="drpGroupBy" runat="server" />
</asp:Content>
