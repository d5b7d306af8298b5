<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmFolderAutoCleanAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" OnClick="SaveTextImageButton_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:DropDownSetting ID="ddFolder" runat="server" />
        <hc:DropDownSetting ID="drpType" runat="server" AutoPostBack="true" />
        <hc:NumberSetting ID="txtDays" runat="server" />
        <hc:NumberSetting ID="txtBefore" runat="server" />
        <hc:NumberSetting ID="txtAfter" runat="server" />
        <hc:CheckBoxSetting ID="chkEnable" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
