<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmSpamListAdministration" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:ListBox ID="lstInfo" runat="server" />
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
  <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" />
  <asp:LinkButton ID="btnRemoveSelectedItem" runat="server" Text="Delete" /><br />
  Name <wc2:ValidatedTextBox ID="txtName" runat="server" /><br />
  Lookup domain <wc2:ValidatedTextBox ID="txtDomainLookup" runat="server" /><br />
  Description <asp:TextBox ID="txtNewDescription" runat="server" /><br />
  <asp:LinkButton ID="btnAddIP4R" runat="server" Text="Save" />
</asp:Content>
