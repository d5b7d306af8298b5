<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmTrafficDashboard" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" />
    <hc:HyperTabItem ID="Tab2" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="PageViewConnections" runat="server">
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:SettingsHeader ID="SMTPCon" runat="server" />
        <hc:TextSetting ID="txtServerStatus" runat="server" />
        <hc:SettingsHeader ID="popStatus" runat="server" />
        <hc:TextSetting ID="txtPopCon" runat="server" />
        <hc:SettingsHeader ID="IMAPStatus" runat="server" />
        <hc:TextSetting ID="txtImapStatus" runat="server" />
        <hc:SettingsHeader ID="deliverystatus" runat="server" />
        <hc:TextSetting ID="txtDeliveryThreads" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewUsage" runat="server" />
  </hc:HyperMultiPage>
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <asp:Timer ID="refreshClient" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <asp:Literal ID="litReport" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
