<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.LoggedInAs" AutoEventWireup="false" %>
<asp:Literal ID="Literal1" runat="server" />
