<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.FolderList" AutoEventWireup="false" %>
<asp:Literal ID="FolderDataLiteral" runat="server" />
<ComponentArt:CallBack ID="FolderRefresh" runat="server" />
<ComponentArt:CallBack ID="FolderCallback" runat="server" />
<ComponentArt:TreeView ID="TV" runat="server" />
<asp:TextBox ID="IDToSelect" runat="server" />
<asp:Literal ID="FolderDataPostLiteral" runat="server" />
