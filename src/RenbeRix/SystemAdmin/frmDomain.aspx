<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmDomain" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomain" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="scDomain" runat="server">
    <hc:TextSetting ID="txtDomainName" runat="server" RequiresValue="true" />
    <hc:TextSetting ID="txtDomainPath" runat="server" />
    <hc:DropDownSetting ID="lstIPs" runat="server" />
    <hc:NumberSetting ID="txtPortSMTP" runat="server" />
    <hc:NumberSetting ID="txtPortPOP" runat="server" />
    <hc:NumberSetting ID="txtPortIMAP" runat="server" />
    <hc:TextSetting ID="txtAdminUserName" runat="server" />
    <hc:PasswordSetting ID="txtAdminPassword" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
