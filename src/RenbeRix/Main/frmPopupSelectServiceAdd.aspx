<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupSelectServiceAdd" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="PublishSettingsUpdatePanel" runat="server"><ContentTemplate>
    <a id="googleDriveLink" runat="server" href="frmAddGoogleDrive.aspx"><ev:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="GoogleDrive" /></a>
    <a id="dropboxLink" runat="server" href="frmAddDropbox.aspx"><ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="Dropbox" /></a>
    <a id="A1" runat="server" href="frmAddOneDrive.aspx"><ev:GlobalizedLabel ID="GlobalizedLabel3" runat="server" ResourceIDGlobal="OneDrive" /></a>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CloseButton" runat="server" ResourceIDGlobal="Close" ClientSideScriptOnClick="ClosePopup();" />
</asp:Content>
