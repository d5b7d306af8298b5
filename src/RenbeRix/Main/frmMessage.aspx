<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMessage" MasterPageFile="~/MasterPages/Default/InnerPreview.master" %>
<%@ Register TagPrefix="uc" TagName="AttachmentList" Src="~/UserControls/AttachmentList.ascx" %>
<%@ Register TagPrefix="uc" TagName="EventInvitation" Src="~/UserControls/EventInvitation.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMessage" runat="server">
    <wc:MenuItem ID="btnReply" runat="server" ResourceID="@Reply" />
    <wc:MenuItem ID="btnReplyAll" runat="server" ResourceID="@ReplyAll" />
    <wc:MenuItem ID="btnForward" runat="server" ResourceID="@Forward" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <uc:AttachmentList ID="AttachmentList1" runat="server" />
  <uc:EventInvitation ID="EventInvitation1" runat="server" />
  <rx:MessageContents ID="MessageContents" runat="server" />
</asp:Content>
