<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmAddCustomReport" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="SaveCustomReport" runat="server" OnClick="SaveCustomReport_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <telerik:RadTabStrip ID="TabStrip" runat="server" />
  <hc:TextSetting ID="txtName" runat="server" />
  <hc:DropDownSetting ID="drpDateRange" runat="server" />
</asp:Content>
