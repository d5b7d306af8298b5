<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmLicenseDetails" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuLicenseDetails" runat="server">
    <wc:MenuItem ID="btnBuyNow" runat="server" />
    <wc:MenuItem ID="btnTrial" runat="server" />
    <wc:MenuItem ID="btnMoreInfo" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="scDetails" runat="server">
    <hc:TextSetting ID="lblLicenseKey" runat="server" />
    <hc:TextSetting ID="lblFeature" runat="server" />
    <hc:TextSetting ID="lblStatus" runat="server" />
    <hc:TextSetting ID="lblExpiration" runat="server" />
    <hc:TextSetting ID="lblLimits" runat="server" />
    <hc:TextSetting ID="lblTrial" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
