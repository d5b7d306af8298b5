<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMyContentFiltering" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="uc" TagName="UpDownBox" Src="~/UserControls/UpDownBox.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="btnAddRule" runat="server" Text="Add Rule" />
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <uc:UpDownBox ID="udBox" runat="server" />
</asp:Content>
