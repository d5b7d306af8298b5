<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.MailReadFiles.frmAddEditContentFilteringRule" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="uc" TagName="ContentRuleBox" Src="~/UserControls/ContentRuleBox.ascx" %>
<html><head runat="server"><title></title></head><body>
<form runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <%= TipText %>
  <uc:ContentRuleBox ID="crbMain" runat="server" />
</form>
</body></html>
