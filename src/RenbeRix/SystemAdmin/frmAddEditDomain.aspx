<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmAddEditDomain" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Panel ID="pnlNameIP" runat="server">
    Domain name <wc2:ValidatedTextBox ID="txtDomainName" runat="server" CheckRequiredChars="true" CheckMinTextLength="true" MinTextLength="1" TrimBeforeValidate="true" />
    IP address <asp:DropDownList ID="lstIPs" runat="server" />
    SMTP port <wc2:ValidatedTextBox ID="txtPortSMTP" runat="server" CheckIsPositiveInt="true" />
    Alternate SMTP port <wc2:ValidatedTextBox ID="txtPortSMTPAlt" runat="server" CheckIsPositiveInt="true" />
    POP3 port <wc2:ValidatedTextBox ID="txtPortPOP" runat="server" CheckIsPositiveInt="true" />
    IMAP port <wc2:ValidatedTextBox ID="txtPortIMAP" runat="server" CheckIsPositiveInt="true" />
    Domain path <wc2:ValidatedTextBox ID="txtDomainPath" runat="server" AllowSpaces="true" />
    <asp:CheckBox ID="chkEnabled" runat="server" Text="Disabled" />
  </asp:Panel>
  <asp:Panel ID="pnlAdminChange" runat="server">
    <asp:RadioButton ID="rbUseExistingUser" runat="server" GroupName="admin" Checked="true" Text="Existing user" />
    <asp:DropDownList ID="lstDomainAdmin" runat="server" />
    <asp:RadioButton ID="rbCreatePrimaryUser" runat="server" GroupName="admin" Text="New user" />
    User name <wc2:ValidatedTextBox ID="txtAdminEditUserName" runat="server" CheckMinTextLength="true" MinTextLength="1" />
    Password <wc2:ValidatedTextBox ID="txtAdminEditPassword" runat="server" CheckMinTextLength="true" MinTextLength="1" />
    First name <asp:TextBox ID="txtAdminEditFirstName" runat="server" />
    Last name <asp:TextBox ID="txtAdminEditLastName" runat="server" />
  </asp:Panel>
  <asp:Panel ID="pnlAdminCreate" runat="server">
    User name <wc2:ValidatedTextBox ID="txtAdminNewUserName" runat="server" CheckMinTextLength="true" MinTextLength="1" />
    Password <wc2:ValidatedTextBox ID="txtAdminNewPassword" runat="server" CheckMinTextLength="true" MinTextLength="1" />
    First name <asp:TextBox ID="txtAdminNewFirstName" runat="server" />
    Last name <asp:TextBox ID="txtAdminNewLastName" runat="server" />
    <asp:TextBox ID="Textbox2" runat="server" Visible="false" />
    <asp:TextBox ID="txtAdminCreate" runat="server" Visible="false" />
    <asp:TextBox ID="txtAdminCreateFirstName" runat="server" Visible="false" />
    <asp:TextBox ID="txtAdminCreateLastName" runat="server" Visible="false" />
  </asp:Panel>
  <asp:Panel ID="pnlNumbers" runat="server">
    Disk space (MB) <wc2:ValidatedTextBox ID="txtMaxDomainSize" runat="server" CheckIsPositiveInt="true" />
    Users <wc2:ValidatedTextBox ID="txtMaxMailboxUsers" runat="server" CheckIsPositiveInt="true" />
    Aliases <wc2:ValidatedTextBox ID="txtMaxAliases" runat="server" CheckIsPositiveInt="true" />
    Domain aliases <wc2:ValidatedTextBox ID="txtMaxDomainAliases" runat="server" CheckIsPositiveInt="true" />
    Message size (KB) <wc2:ValidatedTextBox ID="txtMaxMessageSize" runat="server" CheckIsPositiveInt="true" />
    Recipients <wc2:ValidatedTextBox ID="txtMaxRecipients" runat="server" CheckIsPositiveInt="true" />
    Mailing lists <wc2:ValidatedTextBox ID="txtMaxLists" runat="server" CheckIsPositiveInt="true" />
    IM users <wc2:ValidatedTextBox ID="txtMaxIMUsers" runat="server" CheckIsPositiveInt="true" />
    List command address <wc2:ValidatedTextBox ID="txtMailListCommandAddress" runat="server" />
  </asp:Panel>
  <asp:Panel ID="pnlChecks" runat="server">
    <asp:CheckBox ID="chkSMTPAuthentication" runat="server" Text="Require SMTP authentication" />
    <asp:CheckBox ID="chkAllowDomainAliases" runat="server" Text="Domain aliases" />
    <asp:CheckBox ID="chkShowSpam" runat="server" Text="Spam" />
    <asp:CheckBox ID="chkShowContentFiltering" runat="server" Text="Content filtering" />
    <asp:CheckBox ID="chkShowEnableStatistics" runat="server" Text="Statistics" />
    <asp:CheckBox ID="chkShowListMenu" runat="server" Text="Mailing lists" />
    <asp:CheckBox ID="chkShowIMMenu" runat="server" Text="Instant messaging" />
  </asp:Panel>
  <asp:LinkButton ID="btnBack" runat="server" Text="Back" />
  <asp:LinkButton ID="btnNext" runat="server" Text="Next" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <asp:LinkButton ID="btnOK" runat="server" Visible="false" />
</asp:Content>
