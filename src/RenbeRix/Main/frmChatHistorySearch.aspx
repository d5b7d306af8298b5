<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmChatHistorySearch" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuChatHistorySearch" runat="server">
    <wc:MenuItem ID="btnSearch" runat="server" ResourceID="@Search" />
    <wc:MenuItem ID="btnClearSearch" runat="server" ResourceID="@Clear" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <wc:DateSetting ID="DateRange" runat="server" LabelResourceID="@DateRange" />
        <hc:TextSetting ID="txtFrom" runat="server" LabelResourceID="@UserOne" />
        <hc:TextSetting ID="txtTo" runat="server" LabelResourceID="@UserTwo" />
        <hc:TextSetting ID="txtText" runat="server" LabelResourceID="@Text" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
