<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.IMAdmin.frmAddEditRemoteUsers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
</asp:Content>
