<%@ Page Language="C#" Inherits="RenbeRix.Main.Alerts.frmAlerts" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuAlerts" runat="server">
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="New" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="Refresh" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuAlerts" runat="server" />
  <div id="servergrids" runat="server">
    <asp:UpdatePanel ID="up1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="usergrid" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid3" runat="server" /></ContentTemplate></asp:UpdatePanel>
  </div>
</asp:Content>
