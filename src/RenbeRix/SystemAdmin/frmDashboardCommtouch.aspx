<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmDashboardCommtouch" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip1" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="OutbreakTab" runat="server" />
    <hc:HyperTabItem ID="SenderTab" runat="server" />
    <hc:HyperTabItem ID="RecentSpamTab" runat="server" />
    <hc:HyperTabItem ID="TopPhishingTab" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="CommtouchInfoLiteral" runat="server" />
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="OutbreakView" runat="server">
      <hc:SettingsContainer ID="OutbreakContainer" runat="server">
        <hc:SettingsHeader ID="serverStatus" runat="server" />
        <hc:ExtensibleSetting ID="OutbreakFrameRow" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="SenderView" runat="server">
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:SettingsHeader ID="SettingsHeader1" runat="server" />
        <hc:ExtensibleSetting ID="ExtensibleSetting1" runat="server" />
        <hc:SettingsHeader ID="SettingsHeader2" runat="server" />
        <hc:ExtensibleSetting ID="ExtensibleSetting4" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="RecentSpamView" runat="server">
      <hc:SettingsContainer ID="SettingsContainer2" runat="server">
        <hc:SettingsHeader ID="SettingsHeader3" runat="server" />
        <hc:ExtensibleSetting ID="ExtensibleSetting2" runat="server" />
        <hc:SettingsHeader ID="SettingsHeader5" runat="server" />
        <hc:ExtensibleSetting ID="ExtensibleSetting5" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="TopPhishingView" runat="server">
      <hc:SettingsContainer ID="SettingsContainer3" runat="server">
        <hc:SettingsHeader ID="SettingsHeader4" runat="server" />
        <hc:ExtensibleSetting ID="ExtensibleSetting3" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
  </hc:HyperMultiPage>
  <asp:TableCell ID="OutbreakFrameCell" runat="server" />
  <asp:TableCell ID="TableCell1" runat="server" />
  <asp:TableCell ID="TableCell4" runat="server" />
  <asp:TableCell ID="TableCell2" runat="server" />
  <asp:TableCell ID="TableCell5" runat="server" />
  <asp:TableCell ID="TableCell3" runat="server" />
</asp:Content>
