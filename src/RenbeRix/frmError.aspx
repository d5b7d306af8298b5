<%@ Page Language="C#" Inherits="RenbeRix.frmError" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Error.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <p><asp:Literal ID="litMessage" runat="server" /></p>
  <p><asp:Literal ID="litPage" runat="server" /></p>
</asp:Content>
