<%@ Page Language="C#" Inherits="RenbeRix.frmShowMenu" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblResults" runat="server" />
</asp:Content>
