<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmSMTPSettings" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="maxThreadLabel" runat="server" Text="Maximum threads" /> <wc2:ValidatedTextBox ID="txtMaximumThreads" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:Label ID="sessionTimeoutLabel" runat="server" Text="Session timeout (minutes)" /> <wc2:ValidatedTextBox ID="txtSessionTimeout" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:Label ID="commandTimeoutLabel" runat="server" Text="Command timeout (seconds)" /> <wc2:ValidatedTextBox ID="txtCommandTimeout" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:Label ID="maxBadCommandsLabel" runat="server" Text="Maximum bad commands" /> <wc2:ValidatedTextBox ID="txtMaximumBadCommands" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:Label ID="spoolPathLabel" runat="server" Text="Spool path" /> <wc2:ValidatedTextBox ID="txtSpoolPath" runat="server" /><br />
  <asp:CheckBox ID="chkEnableVRFY" runat="server" Text="Enable VRFY" />
  <asp:CheckBox ID="chkEnableEXPN" runat="server" Text="Enable EXPN" /><br />
  Log level <asp:DropDownList ID="lstLogLevel" runat="server">
      <asp:ListItem Value="1000">Exceptions</asp:ListItem>
      <asp:ListItem Value="100">Normal</asp:ListItem>
      <asp:ListItem Value="-1000">Detailed</asp:ListItem>
    </asp:DropDownList><br />
  <asp:CheckBox ID="chkLaunchSpoolExecutable" runat="server" Text="Run on spool messages" /> <wc2:ValidatedTextBox ID="txtSpoolExecutableCmdLine" runat="server" /><br />
  <asp:CheckBox ID="chkEnableAutoSpamNotification" runat="server" Text="Auto spam notification" />
  messages <wc2:ValidatedTextBox ID="txtAutoSpamNotificationCountThreshold" runat="server" CheckIsPositiveInt="true" />
  within (minutes) <wc2:ValidatedTextBox ID="txtAutoSpamNotificationMonitorTime" runat="server" CheckIsPositiveInt="true" />
  notify <wc2:ValidatedTextBox ID="txtAutoSpamNotificationAddress" runat="server" /><br />
  <asp:LinkButton ID="submitImgButton" runat="server" Text="Save" />
</asp:Content>
