<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmCalDAVUrl" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:WarningMessage ID="WarningMessage" runat="server" />
  <asp:Literal ID="lblCalDAVUrl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="Close" ClientSideScriptOnClick="ClosePopup(); return false;" />
</asp:Content>
