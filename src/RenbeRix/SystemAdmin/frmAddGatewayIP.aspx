<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmAddGatewayIP" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:IPSetting ID="AddIPAddress" runat="server" />
  <hc:TextSetting ID="lblOr" runat="server" />
  <hc:IPSettingRange ID="AddIPRange" runat="server" />
  <hc:TextSetting ID="lblEmptyLine" runat="server" />
  <hc:TextSetting ID="txtDescription" runat="server" />
</asp:Content>
