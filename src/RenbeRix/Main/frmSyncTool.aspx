<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSyncTool" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle2" runat="server" />
  <asp:Label ID="SplashLabel" runat="server" />
  <table id="DetailsTable" runat="server"><tr><td>
    <ev:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
    <asp:Label ID="DownloadLabel1" runat="server" />
    <asp:Label ID="DownloadLabel2" runat="server" />
    <asp:Label ID="DownloadLabel3" runat="server" />
  </td></tr></table>
  <table id="Table1" runat="server"><tr><td id="tdProducts" runat="server"></td></tr></table>
</asp:Content>
