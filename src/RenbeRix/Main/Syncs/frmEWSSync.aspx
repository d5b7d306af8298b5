<%@ Page Language="C#" Inherits="RenbeRix.Main.Syncs.frmEWSSync" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server">
    <hc:TextSetting ID="txtName" runat="server" LabelResourceID="@Name" />
    <hc:TextSetting ID="txtType" runat="server" LabelResourceID="@Type" />
    <hc:TextSetting ID="lblLastSync" runat="server" LabelResourceID="@LastSync" />
  </hc:SettingsContainer>
</asp:Content>
