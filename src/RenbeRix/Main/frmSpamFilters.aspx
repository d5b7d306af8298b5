<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSpamFilters" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <asp:TextBox ID="txtWhiteListAddresses" runat="server" TextMode="MultiLine" Rows="10" Columns="60" />
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
</asp:Content>
