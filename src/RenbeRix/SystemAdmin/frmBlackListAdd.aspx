<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmBlackListAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <ef:IPSettingMulti ID="AddIPAddress" runat="server" />
        <hc:TextSetting ID="lblOr" runat="server" />
        <hc:IPSettingRange ID="AddIPRange" runat="server" />
        <hc:TextSetting ID="lblEmptyLine" runat="server" />
        <hc:CheckBoxSetting ID="AddSMTPBox" runat="server" />
        <hc:CheckBoxSetting ID="AddPOPBox" runat="server" />
        <hc:CheckBoxSetting ID="AddIMAPBox" runat="server" />
        <hc:CheckBoxSetting ID="AddXMPPBox" runat="server" />
        <hc:CheckBoxSetting ID="AddGreyListBox" runat="server" />
        <hc:TextSetting ID="txtDescription" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
