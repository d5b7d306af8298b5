<%@ Page Language="C#" Inherits="RenbeRix.SidebarFrames" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
