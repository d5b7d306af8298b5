<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSharingPeople" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSharingPeople" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="btnCancel" runat="server" ResourceID="@Cancel" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="settingsPeople" runat="server">
    <hc:TextSetting ID="txtUser" runat="server" LabelResourceID="@User" />
    <hc:DropDownSetting ID="ddGroup" runat="server" LabelResourceID="@Group" />
    <hc:DropDownSetting ID="ddAccess" runat="server" LabelResourceID="@Access" />
  </hc:SettingsContainer>
  <asp:Literal ID="litSharedWith" runat="server" />
</asp:Content>
