<%@ Control Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.CalendarDropDown" %>
<asp:Label ID="scriptFunc" runat="server" />
<asp:TextBox ID="txtDate" runat="server" />
<asp:Label ID="lblDate" runat="server" />
<asp:Label ID="lblStaticDate" runat="server" Visible="false" />
