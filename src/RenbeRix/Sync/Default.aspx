<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Sync.Default" %>
