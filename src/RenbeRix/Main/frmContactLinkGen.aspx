<%@ Page Language="C#" Inherits="RenbeRix.Main.frmContactLinkGen" %>
