<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSendReminder" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSendReminder" runat="server">
    <wc:MenuItem ID="btnSend" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:DropDownSetting ID="ddTo" runat="server" AutoPostBack="true" />
  <hc:TextSetting ID="txtTo" runat="server" />
  <hc:TextSetting ID="txtSubject" runat="server" />
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:MultiLineTextSetting ID="txtBody" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
