<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupAddToOutlook" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <ev:WarningMessage ID="OutlookInfo" runat="server" ResourceIDPage="AddExplanation" />
    <hc:SettingsContainer ID="SettingsContainer1" runat="server">
      <hc:DropDownSetting ID="lstStsVersion" runat="server" LabelResourceID="OutlookVersion" />
      <hc:DropDownSetting ID="lstCalendars" runat="server" LabelResourceID="@Calendar" />
      <hc:DropDownSetting ID="lstContacts" runat="server" LabelResourceID="@AddressBook" />
      <hc:DropDownSetting ID="lstTasks" runat="server" LabelResourceID="@Tasks" />
      <hc:TextSetting ID="txtDescription" runat="server" LabelResourceID="@Description" />
      <hc:TextSetting ID="txtStsDisplayName" runat="server" LabelResourceID="@OutlookDisplayName" />
    </hc:SettingsContainer>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
