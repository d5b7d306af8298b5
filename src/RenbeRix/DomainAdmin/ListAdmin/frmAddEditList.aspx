<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.ListAdmin.frmAddEditList" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <wc2:ValidatedTextBox ID="txtListName" runat="server" />
  <asp:DropDownList ID="lstListAdmin" runat="server" />
  <asp:DropDownList ID="lstPostOption" runat="server" />
  <asp:CheckBox ID="chkReplyToList" runat="server" />
  <asp:CheckBox ID="chkDisableListCommand" runat="server" />
  <asp:CheckBox ID="chkDisableSubscriptions" runat="server" />
  <asp:CheckBox ID="chkEnableDigestMode" runat="server" />
  <asp:CheckBox ID="chkEnablePostersList" runat="server" />
  <asp:CheckBox ID="chkEnableSubjectPrefix" runat="server" />
  <wc2:ValidatedTextBox ID="txtSubjectPrefix" runat="server" />
  <asp:CheckBox ID="chkEnablePassword" runat="server" />
  <wc2:ValidatedTextBox ID="txtPassword" runat="server" />
  <asp:CheckBox ID="chkEnableHeader" runat="server" />
  <asp:CheckBox ID="chkEnableFooter" runat="server" />
  <asp:CheckBox ID="chkAllowUnsubscribeFromSubject" runat="server" />
  <wc2:ValidatedTextBox ID="txtMaxMessageSize" runat="server" CheckIsPositiveInt="true" />
  <wc2:ValidatedTextBox ID="txtMaxRecipientsPerMessage" runat="server" CheckIsPositiveInt="true" />
  <wc2:ValidatedTextBox ID="txtDescription" runat="server" />
  <asp:Label ID="lblListName" runat="server" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
</asp:Content>
