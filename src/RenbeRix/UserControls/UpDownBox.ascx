<%@ Control Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.UpDownBox" %>
<asp:ListBox ID="lbList" runat="server" />
<asp:ImageButton ID="btnUp" runat="server" AlternateText="Up" />
<asp:ImageButton ID="btnDown" runat="server" AlternateText="Down" />
<asp:LinkButton ID="btnRemove" runat="server" Text="Remove" />
<asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
