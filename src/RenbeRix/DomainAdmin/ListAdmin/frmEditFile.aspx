<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.ListAdmin.frmEditFile" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:Label ID="lblInfo" runat="server" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <wc2:ValidatedTextBox ID="txtMain" runat="server" />
</asp:Content>
