<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSystemAdministrator" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSysAdmin" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="GroupOne" runat="server" />
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <asp:UpdatePanel ID="TabUpdatePanel" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="Multipage">
        <hc:HyperTabItem ID="OptionsTab" runat="server" />
        <hc:HyperTabItem ID="LoginAccessTab" runat="server" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuIPAccess" runat="server" />
  <hc:HyperMultiPage ID="Multipage" runat="server">
    <hc:HyperPageView ID="PageViewOptions" runat="server">
      <hc:SettingsContainer ID="AdminSettingsContainer" runat="server">
        <hc:TextSetting ID="txtAdminUsername" runat="server" />
        <hc:PasswordSetting ID="txtOldPassword" runat="server" />
        <hc:PasswordSetting ID="txtNewPassword" runat="server" />
        <hc:PasswordSetting ID="txtConfirmNewPassword" runat="server" />
        <hc:TextSetting ID="txtDescription" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableIPRestrictions" runat="server" AutoPostBack="true" />
        <hc:CheckBoxSetting ID="chkAllowPasswordsAPI" runat="server" />
        <hc:CheckBoxSetting ID="chkAllowImpersonation" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewLoginAccess" runat="server" />
  </hc:HyperMultiPage>
  <asp:UpdatePanel ID="SettingsUpdatePanel" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
          <hc:HyperGrid ID="LoginAccessGrid" runat="server" />
        </ContentTemplate>
      </asp:UpdatePanel>
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
