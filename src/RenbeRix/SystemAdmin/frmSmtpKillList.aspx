<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmSmtpKillList" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:TextBox ID="txtAdd" runat="server" />
  <asp:DropDownList ID="lstRuleType" runat="server">
    <asp:ListItem Value="2">Equals</asp:ListItem>
    <asp:ListItem Value="0">Begins with</asp:ListItem>
    <asp:ListItem Value="1">Ends with</asp:ListItem>
  </asp:DropDownList>
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" /><br />
  <asp:ListBox ID="lbList" runat="server" />
  <asp:LinkButton ID="btnDeleteSelectedItem" runat="server" Text="Delete" /><br />
  Bad sessions before a sender is blocked <wc2:ValidatedTextBox ID="txtMaxBadSmtpSessions" runat="server" CheckIsPositiveInt="true" /><br />
  within (minutes) <wc2:ValidatedTextBox ID="txtBadSenderWatchPeriod" runat="server" CheckIsPositiveInt="true" /><br />
  blocked for (minutes) <wc2:ValidatedTextBox ID="txtBadSenderBlockPeriod" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
</asp:Content>
