<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmSkinning" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSkins" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="Update2" runat="server">
    <ContentTemplate>
      <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
        <hc:HyperTabItem ID="tabSettings" runat="server" ResourceID="Options" />
        <hc:HyperTabItem ID="tabPalette" runat="server" ResourceID="Colors" />
        <hc:HyperTabItem ID="tabCss" runat="server" ResourceID="CustomCss" />
      </hc:HyperTabStrip>
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:UpdatePanel ID="Update1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="pageSettings" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:RadioSetting ID="OverrideOffRadio" runat="server" GroupName="override" AutoPostBack="true" RadioButtonResourceID="@UseDefault" />
            <hc:RadioSetting ID="OverrideOnRadio" runat="server" GroupName="override" AutoPostBack="true" LabelResourceID="Override" />
            <hc:CheckBoxSetting ID="chkEnableOverride" runat="server" />
          </hc:SettingsContainer>
          <hc:SettingsContainer ID="SettingsContainer4" runat="server">
            <hc:DropDownSetting ID="lstSkins" runat="server" LabelResourceID="@Skin" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="pageSwatches" runat="server">
          <hc:SettingsContainer ID="SettingsContainer2" runat="server">
            <wc:ColorPickerSetting ID="titleBarColor" runat="server" LabelResourceID="PrimaryColor" />
            <wc:ColorPickerSetting ID="buttonBarColor" runat="server" LabelResourceID="SecondaryColor" />
            <wc:ColorPickerSetting ID="linkColor" runat="server" LabelResourceID="LinkColor" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="pageCustomCss" runat="server">
          <ev:WarningMessage ID="CustomCssWarning" runat="server" />
          <hc:SettingsContainer ID="SettingsContainer3" runat="server">
            <hc:CheckBoxSetting ID="chkEnableCustomCss" runat="server" LabelResourceID="@EnableCustomCss" />
            <hc:MultiLineTextSetting ID="txtCustomCss" runat="server" Visible="false" />
          </hc:SettingsContainer>
          <asp:TextBox ID="codeEditor" runat="server" TextMode="MultiLine" Rows="20" Columns="80" />
        </hc:HyperPageView>
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">function setEditor() { }</script>
</asp:Content>
