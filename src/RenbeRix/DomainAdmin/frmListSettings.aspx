<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmListSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuListSettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="menuManage2" runat="server" />
    <wc:MenuItem ID="menuSubscribers2" runat="server" />
    <wc:MenuItem ID="menuDigestSub2" runat="server" />
    <wc:MenuItem ID="menuWhitelisted2" runat="server" />
    <wc:MenuItem ID="menuBlacklisted2" runat="server" />
    <wc:MenuItem ID="messageButtonsGroup" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnReset" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextSysMessages" runat="server" />
  <asp:UpdatePanel ID="tabUpdatePanel" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
      <hc:HyperTabItem ID="SettingsTab" runat="server" />
      <hc:HyperTabItem ID="OptionsTab" runat="server" />
      <hc:HyperTabItem ID="DigestSettingsTab" runat="server" />
      <hc:HyperTabItem ID="MessagesTab" runat="server" />
      <hc:HyperTabItem ID="ThrottlingTab" runat="server" />
    </hc:HyperTabStrip>
  </ContentTemplate></asp:UpdatePanel>
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="PageViewAdmin" runat="server">
      <ev:WarningMessage ID="PostingWarningMessage" runat="server" />
      <hc:SettingsContainer runat="server">
        <hc:TextSetting ID="txtListName" runat="server" />
        <hc:DropDownSetting ID="lstListAdmin" runat="server" />
        <hc:TextSetting ID="txtModeratorUsername" runat="server" />
        <hc:TextCheckBoxSetting ID="txtPassword" runat="server" />
        <hc:DropDownSetting ID="lstPostOption" runat="server" />
        <hc:TextCheckBoxSetting ID="txtSubjectPrefix" runat="server" />
        <hc:DropDownSetting ID="lstListToAddress" runat="server" />
        <hc:DropDownSetting ID="lstListFromAddress" runat="server" />
        <hc:DropDownSetting ID="lstListReplyToAddress" runat="server" />
        <hc:NumberSetting ID="txtMaxMessageSize" runat="server" />
        <hc:TextCheckBoxSetting ID="txtUnsubscribeText" runat="server" />
        <hc:CheckBoxSetting ID="chkDisableList" runat="server" />
      </hc:SettingsContainer>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:MultiLineTextSetting ID="txtDescription" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewOptions" runat="server">
      <hc:SettingsContainer ID="SettingsContainer2" runat="server">
        <hc:CheckBoxSetting ID="chkEnableDigestMode" runat="server" AutoPostBack="true" />
        <hc:CheckBoxSetting ID="chkEnableHeader" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableFooter" runat="server" />
        <hc:CheckBoxSetting ID="chkSendSubscribe" runat="server" />
        <hc:CheckBoxSetting ID="chkSendUnsubscribe" runat="server" />
        <hc:CheckBoxSetting ID="chkEnablePostersList" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableSubscriptions" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableListCommand" runat="server" />
        <hc:CheckBoxSetting ID="chkAllowUnsubscribeFromSubject" runat="server" />
        <hc:CheckBoxSetting ID="chkEnableDoubleOptIn" runat="server" />
        <hc:CheckBoxSetting ID="chkDisableListErrorReplies" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewDigest" runat="server">
      <hc:SettingsContainer ID="DigestSettings" runat="server">
        <hc:TextSetting ID="lblDigestLastSendDate" runat="server" />
        <hc:TextSetting ID="txtDigestSubject" runat="server" />
        <hc:DropDownSetting ID="lstDigestTriggerTypes" runat="server" AutoPostBack="true" />
        <hc:TextSetting ID="txtDigestTriggerSize" runat="server" />
        <hc:DropDownSetting ID="lstDigestSendTypes" runat="server" />
        <hc:CheckBoxSetting ID="chkDigestStripNonTextAtts" runat="server" />
        <hc:CheckBoxSetting ID="chkDigestUseHeader" runat="server" />
        <hc:CheckBoxSetting ID="chkDigestUseSeparator" runat="server" />
        <hc:CheckBoxSetting ID="chkDigestUseTrailer" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewSystemMessages" runat="server">
      <hc:HyperGrid ID="SystemMessagesGrid" runat="server" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </hc:HyperPageView>
    <hc:HyperPageView ID="PageViewThrottling" runat="server">
      <hc:SettingsContainer ID="SettingsContainer5" runat="server">
        <hc:NumberCheckBoxSetting ID="txtMaxMessagesPerHour" runat="server" RequireValueIfChecked="true" />
        <hc:NumberCheckBoxSetting ID="txtMaxBandwidthPerHour" runat="server" RequireValueIfChecked="true" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
  </hc:HyperMultiPage>
</asp:Content>
