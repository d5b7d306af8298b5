<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.Reports.frmDomainAliasReport" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:HoverGrid ID="HoverGridResults" runat="server"><Columns><asp:TemplateColumn /><asp:BoundColumn DataField="name" /><asp:BoundColumn DataField="domainname" /></Columns></ev:HoverGrid>
</asp:Content>
