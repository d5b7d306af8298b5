<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.MailReadFiles.frmGetAttachment" %>
