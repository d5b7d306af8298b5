<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.IMAdmin.frmAddEditGroup" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="btnOK" runat="server" Text="OK" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <asp:LinkButton ID="btnBack" runat="server" Text="Back" />
  <asp:TextBox ID="txtEmails" runat="server" TextMode="MultiLine" />
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <wc2:ValidatedTextBox ID="txtName" runat="server" />
  <asp:Panel ID="pnlMain" runat="server" />
</asp:Content>
