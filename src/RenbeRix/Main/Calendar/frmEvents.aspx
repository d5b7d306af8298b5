<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Calendar.frmEvents" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnAddEvent" runat="server" ResourceIDGlobal="NewEvent" />
  <ev:ButtonBarEditIcon ID="btnEdit" runat="server" />
  <ev:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
  <ev:ButtonBarIcon ID="btnGridSetup" runat="server" ResourceIDGlobal="GridSetup" />
  <ev:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="Search" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:Literal ID="ShareLiteral" runat="server" />
  <ev:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="Search" />
  <asp:TextBox ID="txtSearchString" runat="server" />
  <asp:DropDownList ID="ddSearchType" runat="server" />
  <asp:DropDownList ID="lstCategories" runat="server" />
  <ev:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="Go" />
  <ev:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="Clear" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="NavPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><hc:HyperPager ID="HyperPager1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="CntPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate><asp:Label ID="CounterLabel" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
