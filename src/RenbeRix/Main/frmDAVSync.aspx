<%@ Page Language="C#" Inherits="RenbeRix.Main.frmDAVSync" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="SettingsContainer1" runat="server">
    <hc:TextSetting ID="lblType" runat="server" LabelResourceID="@Type" />
    <hc:TextSetting ID="lblIPAddress" runat="server" LabelResourceID="@IPAddress" />
    <hc:TextSetting ID="lblLastSync" runat="server" LabelResourceID="@LastSync" />
  </hc:SettingsContainer>
</asp:Content>
