<%@ Control Language="C#" Inherits="RenbeRix.UserControls.FileUploader" %>
<input type="file" id="fileInput" runat="server" />
<asp:Label ID="lblMaxSize" runat="server" />
