<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmArchiveMessages" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <rx:SkinTextImageButton ID="AddArchiveRuleImageButton" runat="server" />
</asp:Content>
