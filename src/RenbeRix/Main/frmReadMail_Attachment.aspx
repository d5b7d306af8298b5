<%@ Page Language="C#" Inherits="RenbeRix.Main.frmReadMail_Attachment" %>
