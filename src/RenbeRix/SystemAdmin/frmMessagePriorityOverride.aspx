<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmMessagePriorityOverride" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:TextSetting ID="txtAddress" runat="server" />
  <hc:DropDownSetting ID="lstPriority" runat="server" />
  <hc:TextSetting ID="txtDescription" runat="server" />
</asp:Content>
