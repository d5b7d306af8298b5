<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmListFile" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:Label ID="lblInfo" runat="server" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <ev:ValidatedTextBox ID="txtMain" runat="server" />
</asp:Content>
