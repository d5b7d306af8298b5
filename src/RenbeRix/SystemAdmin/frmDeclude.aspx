<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmDeclude" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <asp:Label ID="SplashLabel" runat="server" /><br />
  <asp:Label ID="InstructionLabel1" runat="server" /><br />
  <asp:Label ID="InstructionLabel2" runat="server" /><br />
  <asp:Label ID="InstructionLabel3" runat="server" />
</asp:Content>
