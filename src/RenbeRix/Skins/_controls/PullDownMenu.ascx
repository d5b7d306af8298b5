<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.PullDownMenu" AutoEventWireup="false" %>
<asp:Literal ID="Lit1" runat="server" /><ComponentArt:Menu ID="M1" runat="server" /><asp:Literal ID="Lit2" runat="server" /><ComponentArt:Menu ID="M2" runat="server" /><asp:Literal ID="Lit3" runat="server" />
