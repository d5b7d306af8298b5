<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmMyAutoResponder" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuAutoResponder" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="Update2" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
      <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Options" />
      <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Setup" />
    </hc:HyperTabStrip>
  </ContentTemplate></asp:UpdatePanel>
  <asp:UpdatePanel ID="Update1" runat="server"><ContentTemplate>
    <hc:HyperMultiPage ID="MP1" runat="server">
      <hc:HyperPageView ID="OptionsTab" runat="server">
        <ev:WarningMessage ID="AutoResponderExclusion" runat="server" />
        <hc:SettingsContainer ID="SettingsContainer1" runat="server">
          <hc:CheckBoxSetting ID="chkEnabled" runat="server" AutoPostBack="true" />
          <hc:CheckBoxSetting ID="chkAutoRespondOnDirectMailOnly" runat="server" />
          <hc:CheckBoxSetting ID="chkLimit" runat="server" />
        </hc:SettingsContainer>
      </hc:HyperPageView>
      <hc:HyperPageView ID="SetupTab" runat="server">
        <hc:SettingsContainer ID="SettingsContainer2" runat="server">
          <hc:TextSetting ID="txtSubject" runat="server" />
          <hc:DropDownSetting ID="drpOptions" runat="server" AutoPostBack="true" />
          <wc:DateTimeSetting ID="dtRange" runat="server" />
          <hc:CheckBoxSetting ID="chkEnableRange" runat="server" AutoPostBack="true" />
        </hc:SettingsContainer>
        <asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" />
        <ev:HtmlEditor ID="ckeditor" runat="server" />
      </hc:HyperPageView>
    </hc:HyperMultiPage>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
