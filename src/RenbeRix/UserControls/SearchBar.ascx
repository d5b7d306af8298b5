<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.SearchBar" %>
  <ev:ButtonBarImageIcon ID="btnGo" runat="server" />
  <ev:ButtonBarImageIcon ID="btnClear" runat="server" />
  <asp:Label ID="FilterBoxLabel" runat="server" />
  <asp:TextBox ID="FilterBox" runat="server" />
  <ev:ScriptBlock ID="filterbarScripts" runat="server" />
