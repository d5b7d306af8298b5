<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmListDigest" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <table><tr id="rowNextSendDate" runat="server"><td></td></tr></table>
  <table><tr id="rowTriggerSize" runat="server"><td></td></tr></table>
  <ev:ValidatedTextBox ID="txtListName" runat="server" />
  <asp:Label ID="lblListName" runat="server" />
  <asp:DropDownList ID="lstListAdmin" runat="server" />
  <ev:ValidatedTextBox ID="txtDescription" runat="server" />
  <asp:DropDownList ID="lstPostOption" runat="server" />
  <asp:CheckBox ID="chkReplyToList" runat="server" />
  <asp:CheckBox ID="chkDisableListCommand" runat="server" />
  <asp:CheckBox ID="chkDisableSubscriptions" runat="server" />
  <asp:CheckBox ID="chkEnableDigestMode" runat="server" />
  <asp:CheckBox ID="chkEnablePostersList" runat="server" />
  <asp:CheckBox ID="chkEnableSubjectPrefix" runat="server" />
  <ev:ValidatedTextBox ID="txtSubjectPrefix" runat="server" />
  <asp:CheckBox ID="chkEnablePassword" runat="server" />
  <ev:ValidatedTextBox ID="txtPassword" runat="server" />
  <asp:CheckBox ID="chkEnableHeader" runat="server" />
  <asp:CheckBox ID="chkEnableFooter" runat="server" />
  <asp:CheckBox ID="chkAllowUnsubscribeFromSubject" runat="server" />
  <ev:ValidatedTextBox ID="txtMaxMessageSize" runat="server" CheckIsPositiveInt="true" />
  <ev:ValidatedTextBox ID="txtNextSendDate" runat="server" />
  <asp:DropDownList ID="lstTriggerTypes" runat="server" AutoPostBack="true" />
  <ev:ValidatedTextBox ID="txtSubject" runat="server" />
  <asp:CheckBox ID="chkStripNonTextAtts" runat="server" />
  <asp:CheckBox ID="chkUseHeader" runat="server" />
  <asp:CheckBox ID="chkUseSeparator" runat="server" />
  <asp:CheckBox ID="chkUseTrailer" runat="server" />
  <ev:ValidatedTextBox ID="txtTriggerSize" runat="server" CheckIsPositiveInt="true" />
  <asp:Label ID="lblLastSendDate" runat="server" />
  <asp:Label ID="lblTriggerUnits" runat="server" />
  <asp:Label ID="lblDigestFolderSize" runat="server" />
  <asp:Label ID="titleLabel" runat="server" />
  <asp:Label ID="CancelLink" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <rx:SkinTextImageButton ID="SendNowImageButton" runat="server" />
  <ev:ValidatedTextBox ID="txtMaxRecipientsPerMessage" runat="server" CheckIsPositiveInt="true" />
</asp:Content>
