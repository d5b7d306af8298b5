<%@ Page Language="C#" Inherits="RenbeRix.Main.frmSyncML" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
  <ev:ButtonBarIcon ID="btnFullSync" runat="server" ResourceIDGlobal="FullSync" Visible="false" />
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnSavePopup" runat="server" ResourceIDGlobal="Save" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="txtName" runat="server" LabelResourceID="@Name" />
    <hc:TextSetting ID="txtType" runat="server" LabelResourceID="@Type" />
    <hc:TextSetting ID="lblDeviceID" runat="server" LabelResourceID="@DeviceID" ReadOnly="true" />
    <hc:TextSetting ID="lblLastSync" runat="server" LabelResourceID="@LastSync" ReadOnly="true" />
    <hc:ExtensibleSetting ID="Ex1" runat="server" LabelResourceID="@ConflictResolution">
      <asp:TableCell>
        <ev:GlobalizedRadioButton ID="optServer" runat="server" GroupName="conflict" ResourceIDGlobal="ServerWins" />
        <ev:GlobalizedRadioButton ID="optClient" runat="server" GroupName="conflict" ResourceIDGlobal="ClientWins" />
      </asp:TableCell>
    </hc:ExtensibleSetting>
  </hc:SettingsContainer>
</asp:Content>
