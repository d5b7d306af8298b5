<%@ Page Language="C#" Inherits="RenbeRix.Logout" %>
