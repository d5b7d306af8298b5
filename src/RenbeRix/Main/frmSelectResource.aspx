<%@ Page Language="C#" Inherits="RenbeRix.Main.frmSelectResource" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuResources" runat="server">
    <wc:MenuItem ID="btnNext" runat="server" ResourceID="@Next" OnClick="btnSave_Click" />
    <wc:MenuItem ID="btnBack2" runat="server" ResourceID="@Back" NavigateUrl="frmMySharedResources.aspx" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="settingsResources" runat="server">
    <hc:RadioSetting ID="radContacts" runat="server" GroupName="resource" RadioButtonResourceID="@Contacts" />
    <hc:RadioSetting ID="radCals" runat="server" GroupName="resource" RadioButtonResourceID="@Calendar" />
    <hc:RadioSetting ID="radTasks" runat="server" GroupName="resource" RadioButtonResourceID="@Tasks" />
    <hc:RadioSetting ID="radNotes" runat="server" GroupName="resource" RadioButtonResourceID="@Notes" />
    <hc:ExtensibleSetting ID="FoldersRow" runat="server">
      <asp:TableCell runat="server">
        <ev:GlobalizedRadioButton ID="radFolders" runat="server" GroupName="resource" ResourceIDGlobal="Folder" />
        <asp:DropDownList ID="ddFolders" runat="server" />
      </asp:TableCell>
    </hc:ExtensibleSetting>
  </hc:SettingsContainer>
</asp:Content>
