<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmDomainLdapGroups" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblGroupTitle" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel3" runat="server" />
</asp:Content>
