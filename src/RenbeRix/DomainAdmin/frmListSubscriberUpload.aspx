<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListSubscriberUpload" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="FileUploader" Src="~/UserControls/FileUploader.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" />
  <ev:ButtonBarIcon ID="UploadButton" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <uc:FileUploader ID="FileUploader" runat="server" />
</asp:Content>
