<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupGoogleAuth" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="PublishSettingsUpdatePanel" runat="server"><ContentTemplate>
    <ev:WarningMessage ID="googleWarn" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CloseButton" runat="server" ResourceIDGlobal="Close" ClientSideScriptOnClick="ClosePopup();" />
</asp:Content>
