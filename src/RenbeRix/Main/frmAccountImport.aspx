<%@ Page Language="C#" Inherits="RenbeRix.Main.frmAccountImport" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="ButtonUpdatePanel" runat="server">
    <ContentTemplate>
      <ev:ButtonBarIcon ID="BackButton" runat="server" ResourceIDGlobal="@Back" />
      <ev:ButtonBarIcon ID="HelpButton" runat="server" ResourceIDGlobal="@Help" />
      <ev:ButtonBarIcon ID="FinishButton" runat="server" ResourceIDGlobal="@Finish" />
      <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" Visible="false" />
      <ev:ButtonBarIcon ID="NextButton" runat="server" ResourceIDGlobal="@Next" />
      <ev:ButtonBarIcon ID="TestSettingsButton" runat="server" ResourceIDGlobal="@TestSettings" />
      <ev:ButtonBarIcon ID="btnSkip" runat="server" ResourceIDGlobal="@Skip" Visible="false" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="LeftUpdatePanel" runat="server">
    <ContentTemplate>
      <asp:Literal ID="InstructionalText" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:Timer ID="RefreshSummaryTimer" runat="server" Enabled="false" />
  <asp:UpdatePanel ID="MainUpdatePanel" runat="server">
    <ContentTemplate>
      <asp:Panel ID="ChooseAccountTypePanel" runat="server">
        <hc:SettingsContainer ID="ChooseAccountTypeSettingsContainer" runat="server">
          <hc:DropDownSetting ID="AccountTypeDropdown" runat="server" LabelResourceID="AccountType" />
          <hc:CheckBoxSetting ID="RemoveEverythingSetting" runat="server" LabelResourceID="RemoveEverythingBeforeImport" />
        </hc:SettingsContainer>
      </asp:Panel>
      <asp:Panel ID="ChooseWhatToImportPanel" runat="server">
        <hc:SettingsContainer ID="ChooseWhatToImportSettingsContainer" runat="server">
          <hc:SettingsHeader ID="SettingsHeader1" runat="server" />
          <hc:CheckBoxSetting ID="ImportEmailSetting" runat="server" LabelResourceID="@Email" />
          <hc:CheckBoxSetting ID="ImportContactsSetting" runat="server" LabelResourceID="@Contacts" />
          <hc:CheckBoxSetting ID="ImportCalendarsSetting" runat="server" LabelResourceID="@Calendar" />
          <hc:CheckBoxSetting ID="ImportTasksSetting" runat="server" LabelResourceID="@Tasks" />
          <hc:CheckBoxSetting ID="ImportNotesSetting" runat="server" LabelResourceID="@Notes" />
        </hc:SettingsContainer>
      </asp:Panel>
      <asp:Panel ID="NonExchangeServerSettings" runat="server">
        <hc:SettingsContainer ID="InputNonExchangeSettingsContainer" runat="server">
          <hc:SettingsHeader ID="SettingsHeader2" runat="server" />
          <hc:DropDownSetting ID="ImportType" runat="server" LabelResourceID="@Type" AutoPostBack="true" />
          <hc:TextSetting ID="ServerAddressSetting" runat="server" LabelResourceID="@ServerAddress" ValidationGroup="NonExchangeSettings" RequiresValue="true" />
          <hc:NumberSetting ID="ServerPortSetting" runat="server" LabelResourceID="@Port" ValidationGroup="NonExchangeSettings" />
          <hc:TextSetting ID="UsernameSetting" runat="server" LabelResourceID="@Username" ValidationGroup="NonExchangeSettings" RequiresValue="true" />
          <hc:PasswordSetting ID="PasswordSetting" runat="server" LabelResourceID="@Password" ValidationGroup="NonExchangeSettings" RequiresValue="true" />
          <hc:CheckBoxSetting ID="UserSslSetting" runat="server" LabelResourceID="@UseSSL" />
        </hc:SettingsContainer>
      </asp:Panel>
      <asp:Panel ID="ExchangeServerSettings" runat="server">
        <hc:SettingsContainer ID="InputExchangeSettingsContainer" runat="server">
          <hc:SettingsHeader ID="SettingsHeader3" runat="server" />
          <hc:TextSetting ID="ExchangeServerAddressSetting" runat="server" LabelResourceID="@ServerAddress" ValidationGroup="ExchangeSettings" RequiresValue="true" />
          <hc:TextSetting ID="ExchangeUserNameSetting" runat="server" LabelResourceID="@Username" ValidationGroup="ExchangeSettings" RequiresValue="true" />
          <hc:PasswordSetting ID="ExchangePasswordSetting" runat="server" LabelResourceID="@Password" ValidationGroup="ExchangeSettings" RequiresValue="true" />
          <hc:TextSetting ID="ExchangeDomainSetting" runat="server" LabelResourceID="@Domain" />
          <hc:CheckBoxSetting ID="ExchangeUseSslSetting" runat="server" LabelResourceID="@UseSSL" />
        </hc:SettingsContainer>
      </asp:Panel>
      <asp:Panel ID="GmailServerSettings" runat="server">
        <hc:SettingsContainer ID="InputGmailSettingsContainer" runat="server">
          <hc:SettingsHeader ID="SettingsHeader4" runat="server" />
          <hc:TextSetting ID="GmailUsernameSetting" runat="server" LabelResourceID="@Username" ValidationGroup="GmailSettings" RequiresValue="true" />
          <hc:PasswordSetting ID="GmailPasswordSetting" runat="server" LabelResourceID="@Password" ValidationGroup="GmailSettings" RequiresValue="true" />
        </hc:SettingsContainer>
        <hc:SettingsContainer ID="GoogleAccessContainer" runat="server">
          <hc:SettingsHeader ID="RequiresGoogleAccess" runat="server" LabelResourceID="@GoogleAccessRequired" />
          <hc:SettingsHeader ID="GoogleAuthSuccess" runat="server" LabelResourceID="@GoogleAuthSuccess" Visible="false" />
        </hc:SettingsContainer>
        <hc:HyperButton ID="AccessGoogleButton" runat="server" />
      </asp:Panel>
      <asp:Panel ID="SummaryPanel" runat="server">
        <ev:WarningMessage ID="SizeWarningMessage" runat="server" ResourceIDPage="SizeWarningMessage" />
        <asp:Literal ID="SummaryLiteral" runat="server" />
      </asp:Panel>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
