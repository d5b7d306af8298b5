<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSpamBodyRule" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="RuleSettingsContainer" runat="server">
        <hc:TextSetting ID="RuleNameSetting" runat="server" />
        <hc:DropDownSetting ID="ddSource" runat="server" AutoPostBack="true" />
        <hc:TextSetting ID="txtHeaderName" runat="server" />
        <hc:DropDownSetting ID="RuleTypeSetting" runat="server" />
        <hc:NumberCheckBoxSetting ID="WeightSetting" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:SettingsContainer ID="RuleSettingsContainer2" runat="server">
    <hc:MultiLineTextSetting ID="RuleTextSetting" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
