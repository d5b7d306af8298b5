<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupGoogleDrive" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="PublishSettingsUpdatePanel" runat="server">
    <ContentTemplate>
      <ev:ButtonBarIcon ID="CloseButton" runat="server" ResourceIDGlobal="@Close" ClientSideScriptOnClick="ClosePopup();" />
      <ev:ButtonBarIcon ID="OkButton" runat="server" ResourceIDGlobal="@OK" />
      <ev:ButtonBarIcon ID="RefreshBtn" runat="server" ResourceIDGlobal="@Refresh" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server">
    <ContentTemplate>
      <asp:HiddenField ID="hiddenField2" runat="server" />
      <asp:HiddenField ID="hiddenField" runat="server" />
      <ev:WarningMessage ID="googleWarn" runat="server" ResourceIDGlobal="@WarnGoogleNotConnected" />
      <hc:HyperTreeView ID="tree" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
