<%@ Page Language="C#" Inherits="RenbeRix.Main.Alerts.frmAlert" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuEvents" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="New" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnCancel" runat="server" ResourceID="Cancel" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuEvent" runat="server" />
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Options" />
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Actions" />
  </hc:HyperTabStrip>
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="OptionsTab" runat="server">
      <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
        <hc:SettingsContainer ID="SettingsContainer1" runat="server">
          <hc:TextSetting ID="txtHookName" runat="server" />
          <hc:DropDownSetting ID="ddEventGroup" runat="server" />
          <hc:DropDownSetting ID="ddEventCategory" runat="server" />
          <hc:DropDownSetting ID="ddEventType" runat="server" />
        </hc:SettingsContainer>
        <hc:SettingsContainer ID="OptionsTable" runat="server" />
        <hc:SettingsContainer ID="ConditionsTable" runat="server">
          <hc:DropDownCheckBoxSetting ID="conditiontype_timeofday" runat="server" />
          <hc:TimeSetting ID="timeOfDay" runat="server" />
        </hc:SettingsContainer>
        <hc:SettingsContainer ID="SettingsContainer2" runat="server">
          <hc:CheckBoxSetting ID="chkHookEnabled" runat="server" />
        </hc:SettingsContainer>
      </ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
    <hc:HyperPageView ID="ActionsTab" runat="server">
      <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
      <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
        <hc:HyperGrid ID="HyperGrid1" runat="server" />
        <asp:LinkButton ID="lnkRefresh" runat="server" />
      </ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
  </hc:HyperMultiPage>
</asp:Content>
