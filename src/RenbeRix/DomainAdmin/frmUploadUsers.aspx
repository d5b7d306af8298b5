<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmUploadUsers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="FileUploader" Src="~/UserControls/FileUploader.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuUpload" runat="server"><wc:MenuItem ID="btnNext" runat="server" ResourceID="Next" /></wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <uc:FileUploader ID="Uploader" runat="server" />
</asp:Content>
