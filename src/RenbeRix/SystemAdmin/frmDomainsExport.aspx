<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmDomainsExport" MasterPageFile="~/MasterPages/Default/Inner.master" %>
