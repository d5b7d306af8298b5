<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMessageRetrieval" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <wc:MenuBar ID="menuRetrieval" runat="server">
      <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
      <wc:MenuItem ID="btnTest" runat="server" ResourceID="Test" />
      <wc:MenuItem ID="btnCancel" runat="server" ResourceID="Cancel" />
    </wc:MenuBar>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
    <hc:SettingsContainer ID="tblPopRetrievalSettings" runat="server">
      <hc:DropDownSetting ID="ddRetrievalType" runat="server" LabelResourceID="@Type" AutoPostBack="true" />
      <hc:TextSetting ID="txtServerAddress" runat="server" LabelResourceID="@ServerAddress" RequiresValue="true" />
      <hc:NumberSetting ID="txtPort" runat="server" LabelResourceID="@Port" />
      <hc:TextSetting ID="txtUserName" runat="server" LabelResourceID="@Username" RequiresValue="true" />
      <hc:PasswordSetting ID="txtPassword" runat="server" LabelResourceID="@Password" />
      <hc:DropDownSetting ID="ddRetrievalMethod" runat="server" LabelResourceID="@RetrievalMethod" />
      <hc:DropDownSetting ID="ddFolderTransferType" runat="server" LabelResourceID="@FolderTransferType" AutoPostBack="true" />
      <hc:DropDownSetting ID="ddFolders" runat="server" LabelResourceID="@DownloadToFolder" />
      <hc:CheckBoxSetting ID="chkApopAuthentication" runat="server" />
      <hc:CheckBoxSetting ID="chkLeaveMessageOnServer" runat="server" />
      <hc:CheckBoxSetting ID="chkUseSSL" runat="server" />
      <hc:CheckBoxSetting ID="chkEnableSpamFilter" runat="server" />
      <hc:CheckBoxSetting ID="chkEnableSpamFilterInboxOnly" runat="server" />
    </hc:SettingsContainer>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
