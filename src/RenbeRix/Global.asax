<%@ Application Language="C#" Inherits="RenbeRix.Global" %>
