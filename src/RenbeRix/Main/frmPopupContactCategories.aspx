<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmPopupContactCategories" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblScript" runat="server" />
  <hc:SettingsContainer runat="server"><hc:MultiLineTextSetting ID="txtCategories" runat="server" /></hc:SettingsContainer>
</asp:Content>
