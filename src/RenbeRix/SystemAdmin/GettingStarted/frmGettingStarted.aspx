<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.GettingStarted.frmGettingStarted" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnGo" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="HeaderLiteral" runat="server" />
  <asp:Literal ID="SubHeaderLiteral" runat="server" />
  <gs:GettingStartedList ID="LicensingGettingStartedList" runat="server" />
  <ev:GlobalizedCheckbox ID="chkDontShowAgain" runat="server" />
</asp:Content>
