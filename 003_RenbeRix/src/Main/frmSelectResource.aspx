<%@ Page Language="C#" Inherits="RenbeRix.Main.frmSelectResource" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuResources" runat="server">
    <wc:MenuItem ID="btnBack2" runat="server" ResourceID="Back" />
    <wc:MenuItem ID="btnNext" runat="server" ResourceID="Next" OnClick="btnSave_Click" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server">
    <hc:RadioSetting ID="radContacts" runat="server" GroupName="resource" LabelResourceID="@Contacts" />
    <hc:RadioSetting ID="radCals" runat="server" GroupName="resource" LabelResourceID="@Calendar" />
    <hc:RadioSetting ID="radTasks" runat="server" GroupName="resource" LabelResourceID="@Tasks" />
    <hc:RadioSetting ID="radNotes" runat="server" GroupName="resource" LabelResourceID="@Notes" />
    <hc:ExtensibleSetting ID="FoldersRow" runat="server" LabelResourceID="@Folder"><asp:TableCell runat="server">
      <ev:GlobalizedRadioButton ID="radFolders" runat="server" GroupName="resource" />
      <asp:DropDownList ID="ddFolders" runat="server" />
    </asp:TableCell></hc:ExtensibleSetting>
  </hc:SettingsContainer>
</asp:Content>
