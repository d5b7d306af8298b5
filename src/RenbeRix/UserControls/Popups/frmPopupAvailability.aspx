<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmPopupAvailability" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="PreviousDate" runat="server" ResourceIDGlobal="Previous" />
  <ev:ButtonBarIcon ID="NextDate" runat="server" ResourceIDGlobal="Next" />
  <ev:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="OK" ClientSideScriptOnClick="ClosePopup();" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server"><hc:SettingsHeader ID="DateLiteral" runat="server" /></hc:SettingsContainer>
  <asp:Literal ID="ImageLiteral" runat="server" />
</asp:Content>
