<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmGeneralSpamSettings" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:CheckBox ID="chkReverseDNS" runat="server" Text="Reverse DNS" /><br />
  <asp:CheckBox ID="chkVerifySender" runat="server" Text="Verify sender" /><br />
  <asp:CheckBox ID="chkSkipIntraDomainSpamCheck" runat="server" Text="Skip spam checks within a domain" /><br />
  Timeout (seconds) <wc2:ValidatedTextBox ID="txtTimeout" runat="server" CheckIsPositiveInt="true" /><br />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
</asp:Content>
