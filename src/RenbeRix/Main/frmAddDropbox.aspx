<%@ Page Language="C#" Inherits="RenbeRix.Main.frmAddDropbox" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="PublishSettingsUpdatePanel" runat="server"><ContentTemplate>
    <hc:SettingsContainer ID="SettingsContainer1" runat="server">
      <hc:TextSetting ID="txtDisplayName" runat="server" LabelResourceID="@DisplayName" />
    </hc:SettingsContainer>
    <asp:HiddenField ID="txtAccessCode" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CloseButton" runat="server" ResourceIDGlobal="Close" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
