<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSmtpAuthBypassAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:IPSetting ID="AddIPAddress" runat="server" />
  <hc:IPSettingRange ID="AddIPRange" runat="server" />
  <hc:TextSetting ID="txtDescription" runat="server" />
</asp:Content>
