<%@ Control Language="C#" Inherits="RenbeRix.Skins._controls.ContentControl" AutoEventWireup="false" %>
