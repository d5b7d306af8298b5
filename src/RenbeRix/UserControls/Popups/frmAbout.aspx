<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmAbout" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h1><asp:Literal ID="ProductName" runat="server" /></h1>
  <p><asp:Literal ID="ProductVersion" runat="server" /></p>
  <p><asp:Literal ID="CopyrightInfo" runat="server" /></p>
  <p><asp:Literal ID="RightsInfo" runat="server" /></p>
  <p><asp:Literal ID="aboutDisclaimer" runat="server" /></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Close" ClientSideScriptOnClick="ClosePopup(); return false;" />
</asp:Content>
