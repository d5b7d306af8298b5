<%@ Page Language="C#" Inherits="RenbeRix.Main.frmChangePasswordWizard" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <div id="divNormalPage" runat="server">
    <ev:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" />
    <ev:GlobalizedLabel ID="lblWelcomeMessage" runat="server" />
    <hc:SettingsContainer ID="tblPage1" runat="server">
      <hc:TextSetting ID="lblUsername" runat="server" LabelResourceID="@Username" />
      <hc:PasswordSetting ID="txtOldPassword" runat="server" LabelResourceID="@OldPassword" />
      <hc:PasswordSetting ID="txtNewPassword" runat="server" LabelResourceID="@NewPassword" />
      <hc:PasswordSetting ID="txtConfNewPassword" runat="server" LabelResourceID="@ConfirmPassword" />
    </hc:SettingsContainer>
  </div>
</asp:Content>
