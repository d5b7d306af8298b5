<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSkins" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSkins" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:DropDownSetting ID="lstSkins" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableDomainOverride" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
