<%@ Control Language="C#" Inherits="RenbeRix.UserControls.AttachmentList" %>
<hc:HyperGrid ID="HGAttachmentList" runat="server" />
