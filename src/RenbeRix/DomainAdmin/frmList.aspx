<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmList" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblAltMenu" runat="server" />
  <ev:ValidatedTextBox ID="txtListName" runat="server" />
  <asp:DropDownList ID="lstListAdmin" runat="server" />
  <asp:DropDownList ID="lstPostOption" runat="server" />
  <asp:CheckBox ID="chkReplyToList" runat="server" />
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
  <ev:ValidatedTextBox ID="txtMaxRecipientsPerMessage" runat="server" CheckIsPositiveInt="true" />
  <ev:ValidatedTextBox ID="txtDescription" runat="server" />
  <asp:Label ID="lblListName" runat="server" />
  <asp:CheckBox ID="chkEnableListCommand" runat="server" />
  <asp:CheckBox ID="chkEnableSubscriptions" runat="server" />
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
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
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
  <table id="ListMessagesTable" runat="server"><tr><td></td></tr></table>
</asp:Content>
