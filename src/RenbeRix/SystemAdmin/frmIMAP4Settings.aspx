<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmIMAP4Settings" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />

  Session timeout (minutes) <wc2:ValidatedTextBox ID="sessionTimeOutBox" runat="server" CheckIsPositiveInt="true" /><br />
  Command timeout (minutes) <wc2:ValidatedTextBox ID="commandTimeOutBox" runat="server" CheckIsPositiveInt="true" /><br />
  Maximum bad commands <wc2:ValidatedTextBox ID="maxBadCommandsBox" runat="server" CheckIsPositiveInt="true" /><br />
  Log level <asp:DropDownList ID="lstLogLevel" runat="server">
      <asp:ListItem Value="1000">Exceptions</asp:ListItem>
      <asp:ListItem Value="100">Normal</asp:ListItem>
      <asp:ListItem Value="-1000">Detailed</asp:ListItem>
    </asp:DropDownList><br />
  <asp:LinkButton ID="submitImgButton" runat="server" Text="Save" />
</asp:Content>
