<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmCalendarExport" MasterPageFile="~/MasterPages/Default/Inner.master" %>
