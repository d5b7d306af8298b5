<%@ Page Language="C#" ValidateRequest="false" Inherits="RenbeRix.Main.frmAutocomplete" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuAutoComplete" runat="server">
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="SearchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UP1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
