<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmAddressBooks" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:DropDownList ID="lstSearchTypes" runat="server" />
  <asp:TextBox ID="txtSearch" runat="server" />
  <asp:Label ID="AddContactLabel" runat="server" />
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
  <rx:SkinTextImageButton ID="SearchImageButton" runat="server" />
  <table id="ListTable" runat="server"><tr id="DataEntryRow" runat="server"><td><ev:HoverGrid ID="HoverGridMain" runat="server" /><asp:CheckBox ID="chkFavorite" runat="server" /></td></tr></table>
</asp:Content>
