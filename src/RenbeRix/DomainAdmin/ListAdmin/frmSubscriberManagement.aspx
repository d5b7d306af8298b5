<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.ListAdmin.frmSubscriberManagement" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <wc2:ValidatedTextBox ID="txtAdd" runat="server" />
  <asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
  <asp:ListBox ID="lbMainList" runat="server" />
  <asp:LinkButton ID="btnBack" runat="server" Text="Back" />
  <asp:LinkButton ID="btnUploadReplace" runat="server" Text="UploadReplace" />
  <a href="<%= DownloadLink %>">Download</a>
  <asp:LinkButton ID="btnAttachmentOK" runat="server" Text="AttachmentOK" />
  <input type="file" id="fiUpload" runat="server" />
  <asp:LinkButton ID="btnAttachmentCancel" runat="server" Text="AttachmentCancel" />
  <asp:LinkButton ID="btnDeleteAll" runat="server" Text="DeleteAll" />
  <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
  <asp:RadioButton ID="rbAppend" runat="server" />
  <asp:RadioButton ID="rbReplace" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
</asp:Content>
