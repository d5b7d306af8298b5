<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMessageArchiveSearch" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuArchiveSearch" runat="server">
    <wc:MenuItem ID="btnSearch" runat="server" ResourceID="@Search" />
    <wc:MenuItem ID="btnSearchClear" runat="server" ResourceID="@Clear" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:DropDownSetting ID="lstArchive" runat="server" LabelResourceID="Archive" Visible="false" />
        <wc:DateSetting ID="searchDate" runat="server" LabelResourceID="@Date" />
        <hc:TextSetting ID="txtFrom" runat="server" LabelResourceID="@From" />
        <hc:TextSetting ID="txtTo" runat="server" LabelResourceID="@To" />
        <hc:TextSetting ID="txtSubject" runat="server" LabelResourceID="@Subject" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
