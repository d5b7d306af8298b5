<%@ Page Language="C#" Inherits="RenbeRix.DomainAdmin.frmAddEditAlias" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Panel ID="pnlMain" runat="server">
    <wc2:ValidatedTextBox ID="txtName" runat="server" />
    <asp:TextBox ID="txtEmails" runat="server" TextMode="MultiLine" />
    <asp:LinkButton ID="btnOK" runat="server" Text="OK" />
    <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  </asp:Panel>
  <asp:LinkButton ID="btnBack" runat="server" Text="Back" />
  <asp:Label ID="lblAltMenu" runat="server" />
</asp:Content>
