<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupLinkFrom" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CloseButton" runat="server" ResourceIDGlobal="@Close" ClientSideScriptOnClick="ClosePopup();" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="PublishSettingsUpdatePanel" runat="server">
    <ContentTemplate>
      <div ID="htmlProviders" runat="server"></div>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
