<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.SearchBar" AutoEventWireup="false" %>
<asp:TextBox ID="SearchText" runat="server" />
<asp:DropDownList ID="FolderList1" runat="server" />
<asp:DropDownList ID="FieldList2" runat="server" />
<asp:Label ID="ControlsLabel" runat="server" />
<asp:LinkButton ID="SearchGoButton" runat="server" Text="Go" />
