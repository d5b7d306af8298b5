<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmPasswordPolicyComplianceEmail" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="OKIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:HtmlEditor ID="ckeditor" runat="server" />
  <hc:TextSetting ID="txtFrom" runat="server" />
  <hc:TextSetting ID="txtTo" runat="server" />
  <hc:TextSetting ID="txtSubject" runat="server" />
</asp:Content>
