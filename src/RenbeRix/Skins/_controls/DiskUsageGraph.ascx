<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.DiskUsageGraph" AutoEventWireup="false" %>
<asp:Label ID="GraphLabel" runat="server" />
