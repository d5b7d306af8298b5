<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.Reminders" AutoEventWireup="false" %>
<rx:SkinTextImageButton ID="DismissAllButton" runat="server" />
<asp:TextBox ID="EvtUID" runat="server" />
<asp:Literal ID="Literal1" runat="server" />
<ComponentArt:Menu ID="PM" runat="server" />
