<%@ Page Language="C#" Inherits="RenbeRix.Mobile.MobileAttachment" %>
