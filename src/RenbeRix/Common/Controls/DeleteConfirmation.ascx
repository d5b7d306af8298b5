<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Common.Controls.DeleteConfirmation" %>
  <ev:ButtonBarIcon ID="CancelButton" runat="server" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" />
  <asp:Literal ID="HeaderText" runat="server" />
