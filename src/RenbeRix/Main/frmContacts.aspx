<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmContacts" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="AddContactLabel" runat="server" ResourceIDGlobal="NewContact" />
  <ev:ButtonBarEditIcon ID="btnEdit" runat="server" />
  <ev:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
  <ev:ButtonBarIcon ID="btnGridSetup" runat="server" ResourceIDGlobal="GridSetup" />
  <ev:ButtonBarIcon ID="OutlookButton" runat="server" ResourceIDGlobal="AddToOutlook" />
  <ev:ButtonBarIcon ID="btnNewMessage" runat="server" ResourceIDGlobal="NewMessage" />
  <hc:HyperMenu ID="menuActions" runat="server"><Items>
    <hc:HyperMenuItem ID="menuImportExport" ResourceID="ImportExport"><Items>
      <hc:HyperMenuItem ID="menuImport" ResourceID="Import" Value="Import" />
      <hc:HyperMenuItem ResourceID="ExportAll" Value="ExportAll" />
      <hc:HyperMenuItem ResourceID="Export" Value="Export" />
    </Items></hc:HyperMenuItem>
  </Items></hc:HyperMenu>
  <ev:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="Search" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <ev:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="Search" />
  <asp:TextBox ID="txtSearchString" runat="server" />
  <asp:DropDownList ID="ddSearchType" runat="server" />
  <asp:DropDownList ID="lstCategories" runat="server" />
  <ev:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="Go" />
  <ev:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="Clear" />
  <asp:Literal ID="ShareLiteral" runat="server" />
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
