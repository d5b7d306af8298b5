<%@ Page Language="C#" Inherits="RenbeRix.Main.frmRenameFolder" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:Label ID="lblOldFolderName" runat="server" />
  <wc2:ValidatedTextBox ID="txtFolderName" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <asp:LinkButton ID="btnOK" runat="server" Text="OK" />
</asp:Content>
