<%@ Page Language="C#" Inherits="RenbeRix.Login" MasterPageFile="~/MasterPages/Default/Login.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="litResult" runat="server" />
  <p><asp:TextBox ID="txtUserName" runat="server" /></p>
  <p><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
  <p><asp:Button ID="btnLogin" runat="server" Text="Login" /></p>
</asp:Content>
