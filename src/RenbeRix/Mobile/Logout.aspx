<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Logout" AutoEventWireup="false" %>
