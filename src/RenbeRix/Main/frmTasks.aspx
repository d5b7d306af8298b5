<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmTasks" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="NewTaskImageButton" runat="server" ResourceIDGlobal="NewTask" />
  <ev:ButtonBarEditIcon ID="EditIcon" runat="server" />
  <ev:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
  <ev:ButtonBarIcon ID="btnGridSetup" runat="server" ResourceIDGlobal="GridSetup" />
  <ev:ButtonBarIcon ID="btnOutlook" runat="server" ResourceIDGlobal="AddToOutlook" />
  <ev:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="Search" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:Literal ID="ShareLiteral" runat="server" />
  <ev:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="Search" />
  <asp:TextBox ID="txtSearchString" runat="server" />
  <asp:DropDownList ID="ddStatus" runat="server" />
  <asp:DropDownList ID="lstCategories" runat="server" />
  <ev:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="Go" />
  <ev:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="Clear" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="NavPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><hc:HyperPager ID="HyperPager1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="CntPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate><asp:Label ID="CounterLabel" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
