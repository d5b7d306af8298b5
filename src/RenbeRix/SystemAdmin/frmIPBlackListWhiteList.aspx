<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmIPBlackListWhiteList" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <fieldset><legend>Smtp</legend>
    Connections <wc2:ValidatedTextBox ID="txtSmtpAttackNumber" runat="server" CheckIsPositiveInt="true" />
    within (minutes) <wc2:ValidatedTextBox ID="txtSmtpAttackLength" runat="server" CheckIsPositiveInt="true" />
    block for (minutes) <wc2:ValidatedTextBox ID="txtSmtpAttackBlock" runat="server" CheckIsPositiveInt="true" />
    <asp:TextBox ID="txtSmtpAddIPBlack" runat="server" />
    <asp:LinkButton ID="btnSmtpAddBlack" runat="server" Text="Add to blacklist" />
    <asp:ListBox ID="lbSmtpBlackList" runat="server" SelectionMode="Multiple" />
    <asp:TextBox ID="txtSmtpAddIPWhite" runat="server" />
    <asp:LinkButton ID="btnSmtpAddWhite" runat="server" Text="Add to whitelist" />
    <asp:ListBox ID="lbSmtpWhiteList" runat="server" SelectionMode="Multiple" />
    <asp:LinkButton ID="btnSmtpDeleteBlack" runat="server" Text="Delete from blacklist" />
    <asp:LinkButton ID="btnSmtpDeleteWhite" runat="server" Text="Delete from whitelist" />
  </fieldset>
  <fieldset><legend>Imap</legend>
    Connections <wc2:ValidatedTextBox ID="txtImapAttackNumber" runat="server" CheckIsPositiveInt="true" />
    within (minutes) <wc2:ValidatedTextBox ID="txtImapAttackLength" runat="server" CheckIsPositiveInt="true" />
    block for (minutes) <wc2:ValidatedTextBox ID="txtImapAttackBlock" runat="server" CheckIsPositiveInt="true" />
    <asp:TextBox ID="txtImapAddIPBlack" runat="server" />
    <asp:LinkButton ID="btnImapAddBlack" runat="server" Text="Add to blacklist" />
    <asp:ListBox ID="lbImapBlackList" runat="server" SelectionMode="Multiple" />
    <asp:TextBox ID="txtImapAddIPWhite" runat="server" />
    <asp:LinkButton ID="btnImapAddWhite" runat="server" Text="Add to whitelist" />
    <asp:ListBox ID="lbImapWhiteList" runat="server" SelectionMode="Multiple" />
    <asp:LinkButton ID="btnImapDeleteBlack" runat="server" Text="Delete from blacklist" />
    <asp:LinkButton ID="btnImapDeleteWhite" runat="server" Text="Delete from whitelist" />
  </fieldset>
  <fieldset><legend>Pop</legend>
    Connections <wc2:ValidatedTextBox ID="txtPopAttackNumber" runat="server" CheckIsPositiveInt="true" />
    within (minutes) <wc2:ValidatedTextBox ID="txtPopAttackLength" runat="server" CheckIsPositiveInt="true" />
    block for (minutes) <wc2:ValidatedTextBox ID="txtPopAttackBlock" runat="server" CheckIsPositiveInt="true" />
    <asp:TextBox ID="txtPopAddIPBlack" runat="server" />
    <asp:LinkButton ID="btnPopAddBlack" runat="server" Text="Add to blacklist" />
    <asp:ListBox ID="lbPopBlackList" runat="server" SelectionMode="Multiple" />
    <asp:TextBox ID="txtPopAddIPWhite" runat="server" />
    <asp:LinkButton ID="btnPopAddWhite" runat="server" Text="Add to whitelist" />
    <asp:ListBox ID="lbPopWhiteList" runat="server" SelectionMode="Multiple" />
    <asp:LinkButton ID="btnPopDeleteBlack" runat="server" Text="Delete from blacklist" />
    <asp:LinkButton ID="btnPopDeleteWhite" runat="server" Text="Delete from whitelist" />
  </fieldset>
</asp:Content>
