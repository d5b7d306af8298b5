<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Services.Default" %>
<html><head><title>Web Services</title></head><body><asp:Literal ID="NoteText" runat="server" /><asp:Literal ID="txtTabs" runat="server" /><asp:Literal ID="txtDescription" runat="server" /></body></html>
