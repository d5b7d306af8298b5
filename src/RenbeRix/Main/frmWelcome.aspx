<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmWelcome" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel_Buttons" runat="server">
    <ContentTemplate>
      <ev:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="Back" />
      <ev:ButtonBarIcon ID="btnNext" runat="server" ResourceIDGlobal="Next" />
      <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="lblLeftText" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="tblPage5" runat="server">
        <hc:SettingsHeader ID="G9" runat="server" LabelResourceID="@Location" />
        <hc:DropDownSetting ID="ddTimeZone" runat="server" LabelResourceID="@TimeZone" />
        <hc:ExtensibleSetting ID="CountrySetting" runat="server" LabelResourceID="@Country">
          <asp:TableCell runat="server"><rx:CountryDropDown ID="ddCountry" runat="server" /></asp:TableCell>
        </hc:ExtensibleSetting>
        <hc:TextSetting ID="txtZipCode" runat="server" LabelResourceID="@ZipCode" />
      </hc:SettingsContainer>
      <hc:SettingsContainer ID="tblPage7" runat="server">
        <hc:SettingsHeader ID="PasswordRetrieval" runat="server" LabelResourceID="@PasswordRetrieval" />
        <hc:TextSetting ID="txtEmailAddress" runat="server" LabelResourceID="@EmailAddress" />
      </hc:SettingsContainer>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
