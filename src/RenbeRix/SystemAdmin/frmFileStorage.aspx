<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmFileStorage" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuFileStorage" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="GroupOne" runat="server" />
    <wc:MenuItem ID="btnNew" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="Tabs" runat="server" MultiPageID="MultiPage">
    <hc:HyperTabItem ID="OptionsTab" runat="server" />
    <hc:HyperTabItem ID="BlacklistTab" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuFileStorage" runat="server" />
  <hc:HyperMultiPage ID="MultiPage" runat="server">
    <hc:HyperPageView ID="pvOptions" runat="server">
      <hc:SettingsContainer ID="OptionsContainer" runat="server">
        <hc:NumberCheckBoxSetting ID="MaxFileSize" runat="server" />
        <hc:TextCheckBoxSetting ID="OverrideUrl" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="pvBlackList" runat="server" />
  </hc:HyperMultiPage>
  <hc:HyperGrid ID="BlackListGrid" runat="server" />
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
