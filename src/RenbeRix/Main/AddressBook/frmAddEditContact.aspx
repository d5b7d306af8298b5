<%@ Page Language="C#" Inherits="RenbeRix.Main.frmAddEditContact" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <table>
    <tr><td><asp:CheckBox ID="chkFavorite" runat="server" /></td></tr>
    <tr><td><asp:Label ID="label2" runat="server" /><asp:TextBox ID="txtFirstName" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtLastName" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtJobTitle" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtCompanyName" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBusinessPhone" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtHomePhone" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtMobilePhone" runat="server" /></td></tr>
    <tr><td><asp:Label ID="Label4" runat="server" /><wc2:ValidatedTextBox ID="txtEmailAddress" runat="server" CheckIsEmail="true" /></td></tr>
    <tr><td><asp:Label ID="Label5" runat="server" /><asp:TextBox ID="txtIm" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtWebPage" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBirthDate" runat="server" /></td></tr>
    <tr><td><asp:Label ID="Label14" runat="server" /><asp:TextBox ID="txtHomeStreet" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtHomeCity" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtHomeState" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtHomeZip" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtHomeCountry" runat="server" /></td></tr>
    <tr><td><asp:Label ID="Label10" runat="server" /><asp:TextBox ID="txtBusinessStreet" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBusinessCity" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBusinessState" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBusinessZip" runat="server" /></td></tr>
    <tr><td><asp:TextBox ID="txtBusinessCountry" runat="server" /></td></tr>
  </table>
</asp:Content>
