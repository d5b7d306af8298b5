<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmDomainSpamAdministration" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
  <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" />
  <asp:DropDownList ID="lstExclusive" runat="server" AutoPostBack="true" />
  <asp:LinkButton ID="btnOK" runat="server" Text="OK" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <asp:ListBox ID="lstSpamChecks" runat="server" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <asp:Label ID="lblEditName" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <wc2:ValidatedTextBox ID="txtThreshhold_old" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:Label ID="lblDescription" runat="server" />
  <wc2:ValidatedTextBox ID="txtWeight" runat="server" CheckIsInt="true" />
</asp:Content>
