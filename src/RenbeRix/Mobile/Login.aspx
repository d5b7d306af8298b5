<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Login" MasterPageFile="~/MasterPages/mp_MobileLogin.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="litMessage" runat="server" />
  <p><asp:TextBox ID="txtUserName" runat="server" /></p>
  <p><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
  <p><asp:Button ID="btnLogin" runat="server" /></p>
</asp:Content>
