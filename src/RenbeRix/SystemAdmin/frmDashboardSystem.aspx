<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmDashboardSystem" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" />
    <hc:HyperTabItem ID="Tab3" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="PageViewServer" runat="server" />
    <hc:HyperPageView ID="PageViewSecurity" runat="server" />
  </hc:HyperMultiPage>
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <asp:Timer ID="refreshClient" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:SettingsHeader ID="serverStatus" runat="server" />
  <hc:TextSetting ID="lblStartTime" runat="server" />
  <hc:TextSetting ID="lblUpTime" runat="server" />
  <hc:SettingsHeader ID="DNS" runat="server" />
  <hc:TextSetting ID="lblTotalCached" runat="server" />
  <hc:TextSetting ID="lblHitsMisses" runat="server" />
  <hc:SettingsHeader ID="CPU" runat="server" />
  <hc:TextSetting ID="txtCPU" runat="server" />
  <hc:SettingsHeader ID="Memory" runat="server" />
  <hc:TextSetting ID="txtMemory" runat="server" />
  <asp:Literal ID="litReport" runat="server" />
</asp:Content>
