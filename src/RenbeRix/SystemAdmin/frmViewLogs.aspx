<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmViewLogs" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuViewLogs" runat="server">
    <wc:MenuItem ID="btnSearch" runat="server" />
    <wc:MenuItem ID="btnDownload" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="tblSelect" runat="server">
        <wc:DateSetting ID="ViewLogsDateRange" runat="server" />
        <hc:DropDownSetting ID="ddType" runat="server" />
        <hc:TextCheckBoxSetting ID="txtSearchString" runat="server" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:SettingsContainer ID="tblResults" runat="server">
    <hc:MultiLineTextSetting ID="txtResults" runat="server" />
  </hc:SettingsContainer>
</asp:Content>
