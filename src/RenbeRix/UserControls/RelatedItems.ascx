<%@ Control Language="C#" Inherits="RenbeRix.UserControls.RelatedItems" %>
