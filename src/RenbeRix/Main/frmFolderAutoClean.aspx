<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmFolderAutoClean" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuFolderAutoClean" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="groupGridBtns" runat="server" ResourceID="@Actions">
      <wc:MenuItem ID="btnAdd" runat="server" ResourceID="@Add" />
      <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" />
      <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" />
    </wc:MenuItem>
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextAutoClean" runat="server" />
  <asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
      <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="@Options" />
      <hc:HyperTabItem ID="FoldersTab" runat="server" ResourceID="@Folders" />
    </hc:HyperTabStrip>
  </ContentTemplate></asp:UpdatePanel>
  <asp:UpdatePanel ID="UPStripContent" runat="server"><ContentTemplate>
    <hc:HyperMultiPage ID="MP1" runat="server">
      <hc:HyperPageView ID="OptionsTab" runat="server">
        <hc:SettingsContainer ID="SettingsLocked" runat="server">
          <hc:SettingsHeader ID="trSettingsLabel" runat="server" />
        </hc:SettingsContainer>
        <hc:SettingsContainer ID="SettingsContainer1" runat="server">
          <hc:RadioSetting ID="OverrideOffRadio" runat="server" GroupName="override" />
          <hc:RadioSetting ID="OverrideOnRadio" runat="server" GroupName="override" />
          <hc:CheckBoxSetting ID="chkAllowUserOverride" runat="server" />
        </hc:SettingsContainer>
      </hc:HyperPageView>
      <hc:HyperPageView ID="SetupTab" runat="server">
        <hc:HyperGrid ID="HyperGrid1" runat="server" />
      </hc:HyperPageView>
    </hc:HyperMultiPage>
    <asp:LinkButton ID="lnkRefresh" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
