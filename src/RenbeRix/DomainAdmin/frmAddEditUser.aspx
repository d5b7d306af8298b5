<%@ Page Language="C#" Inherits="RenbeRix.DomainAdmin.frmAddEditUser" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnOK" runat="server" Text="OK" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <table>
    <tr><td><asp:TextBox ID="txtFirstName" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtLastName" runat="server" /></td></tr>
    <tr><td><wc2:ValidatedTextBox ID="txtUserName" runat="server" /><asp:Label ID="lblUserName" runat="server" /></td></tr>
    <tr id="pnlPassword" runat="server"><td><asp:Label ID="lblPass" runat="server" /><asp:LinkButton ID="btnShowPass" runat="server" Text="Show" /><asp:LinkButton ID="btnChangePass" runat="server" Text="Change" /></td></tr>
    <tr id="pnlPassChange" runat="server"><td><asp:TextBox ID="txtPass1" runat="server" TextMode="Password" /></td></tr>
    <tr id="pnlPassChange2" runat="server"><td><asp:TextBox ID="txtPass2" runat="server" TextMode="Password" /><asp:LinkButton ID="btnCancelChangePass" runat="server" Text="Cancel" /></td></tr>
    <tr><td><asp:CheckBox ID="chkLockPassword" runat="server" /></td></tr>
    <tr id="trEnabled" runat="server"><td><asp:CheckBox ID="chkEnabled" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="chkDomainAdmin" runat="server" Visible="false" /></td></tr>
    <tr><td><wc2:ValidatedTextBox ID="txtMaxMailboxSize" runat="server" /><asp:Label ID="lblCurrentSize" runat="server" /></td></tr>
    <tr><td><wc2:ValidatedTextBox ID="txtForwardingAddress" runat="server" /><asp:CheckBox ID="chkDeleteMessageOnForward" runat="server" /></td></tr>
    <tr><td><wc2:ValidatedTextBox ID="txtReplyToAddress" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="chkEmbedReplies" runat="server" /><asp:TextBox ID="txtReplyMessageIndicator" runat="server" /></td></tr>
    <tr><td><asp:DropDownList ID="lstHeaderDisplay" runat="server"><asp:ListItem Value="BASIC" /><asp:ListItem Value="FULL" /></asp:DropDownList></td></tr>
    <tr><td><wc2:ValidatedTextBox ID="txtMessagesPerPage" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="chkSaveCopyAsSent" runat="server" /><asp:TextBox ID="txtSignature" runat="server" TextMode="MultiLine" /></td></tr>
    <tr><td><asp:DropDownList ID="lstSortBy" runat="server"><asp:ListItem Value="to" /><asp:ListItem Value="from" /><asp:ListItem Value="subject" /><asp:ListItem Value="size" /><asp:ListItem Value="internaldate" /></asp:DropDownList><asp:CheckBox ID="chkSortMessagesDescending" runat="server" /></td></tr>
    <tr><td><asp:DropDownList ID="lstSortFolderBy" runat="server"><asp:ListItem Value="name" /><asp:ListItem Value="size" /></asp:DropDownList><asp:CheckBox ID="chkSortFoldersDescending" runat="server" /></td></tr>
    <tr><td><asp:DropDownList ID="lstMessagePageRefresh" runat="server"><asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="5" /><asp:ListItem Value="10" /><asp:ListItem Value="30" /></asp:DropDownList></td></tr>
    <tr><td><asp:DropDownList ID="lstDeletionOptions" runat="server"><asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="3" /></asp:DropDownList></td></tr>
    <tr><td><asp:CheckBox ID="chkEnableForeignLanguage" runat="server" /></td></tr>
  </table>
  <asp:Panel ID="pnlPasssword" runat="server" />
</asp:Content>
