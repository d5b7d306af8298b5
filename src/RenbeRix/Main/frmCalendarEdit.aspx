<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmCalendarEdit" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup(); return false;" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <ev:WarningMessage ID="WarningMessage" runat="server" ResourceIDGlobal="Main.frmCalendarEdit_SecondaryCalendarWarning" />
    <hc:SettingsContainer ID="SettingsContainer1" runat="server">
      <hc:DropDownSetting ID="ResourceDropDown" runat="server" LabelResourceID="@Type" />
      <hc:TextSetting ID="txtName" runat="server" LabelResourceID="@Name" />
      <wc:ColorPickerSetting ID="cpColor" runat="server" LabelResourceID="@Color" />
      <hc:CheckBoxSetting ID="chkDefault" runat="server" LabelResourceID="@Default" />
    </hc:SettingsContainer>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
