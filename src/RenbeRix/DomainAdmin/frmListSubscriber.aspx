<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListSubscriber" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelIcon" runat="server" />
  <ev:ButtonBarIcon ID="ClearBounceCountIcon" runat="server" />
  <ev:ButtonBarIcon ID="SaveIcon" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip1" runat="server" MultiPageID="MultiPage1">
    <hc:HyperTabItem ID="DetailsTab" runat="server" />
    <hc:HyperTabItem ID="MemberOfTab" runat="server" />
    <hc:HyperTabItem ID="BounceTab" runat="server" />
    <hc:HyperTabItem ID="MessageLogTab" runat="server" />
  </hc:HyperTabStrip>
  <asp:UpdatePanel ID="ContentUpdatePanel" runat="server"><ContentTemplate>
  <hc:HyperMultiPage ID="MultiPage1" runat="server">
    <hc:HyperPageView ID="DetailsPageView" runat="server">
      <hc:SettingsContainer ID="DetailsSettings" runat="server">
        <hc:TextSetting ID="EmailAddressSetting" runat="server" />
        <hc:MultiLineTextSetting ID="EmailAddressSettingMulti" runat="server" />
        <hc:TextSetting ID="BounceCountSetting" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="CustomFieldsPageView" runat="server">
      <div id="NoSubscriberFieldsDiv" runat="server"></div>
      <ev:GlobalizedLabel ID="NoSubscriberFieldsLabel" runat="server" />
      <hc:SettingsContainer ID="CustomFieldsSettings" runat="server">
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="MemberOfPageView" runat="server">
      <div id="NoListsDiv" runat="server"></div>
      <ev:GlobalizedLabel ID="NoListsLabel" runat="server" />
      <hc:SettingsContainer ID="MemberOfSettings" runat="server">
        <hc:CheckBoxListSetting ID="SubscribedToList" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="BouncePageView" runat="server">
      <hc:HyperGrid ID="BounceGrid" runat="server" />
    </hc:HyperPageView>
    <hc:HyperPageView ID="MessageLogView" runat="server">
      <hc:HyperGrid ID="MessageLogGrid" runat="server" />
    </hc:HyperPageView>
  </hc:HyperMultiPage>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
