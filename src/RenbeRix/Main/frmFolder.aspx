<%@ Page Language="C#" Inherits="RenbeRix.Main.frmFolder" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" Text="Save" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" Text="Cancel" />
  <asp:LinkButton ID="btnCancel" runat="server" Visible="false" />
  <asp:LinkButton ID="btnOK" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <asp:Label ID="titleLabel" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@FolderName" />
  <ev:ValidatedTextBox ID="txtFolderName" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
</asp:Content>
