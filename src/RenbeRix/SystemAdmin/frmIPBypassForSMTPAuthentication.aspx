<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmIPBypassForSMTPAuthentication" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Panel ID="pnlMain" runat="server">
    <asp:ListBox ID="lbWhiteList" runat="server" />
    <asp:TextBox ID="txtAdd" runat="server" />
    <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
    <asp:LinkButton ID="btnDeleteSelectedItem" runat="server" Text="Delete" />
  </asp:Panel>
</asp:Content>
