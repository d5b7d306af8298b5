<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmFolderAutoClean" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuFolderAutoClean" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" />
    <hc:HyperTabItem ID="Tab2" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuFolderAutoClean" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="OptionsTab" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:CheckBoxSetting ID="chkAllowDomainOverride" runat="server" />
            <hc:CheckBoxSetting ID="chkAllowInbox" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="FoldersTab" runat="server" />
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:HyperGrid ID="HyperGrid1" runat="server" />
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
