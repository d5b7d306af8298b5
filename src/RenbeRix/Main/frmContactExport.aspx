<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmContactExport" %>
