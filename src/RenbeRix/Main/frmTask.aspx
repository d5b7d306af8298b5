<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmTask" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuTaskView" runat="server">
    <wc:MenuItem ID="btnSaveText" runat="server" ResourceID="Save" />
    <wc:MenuItem ID="btnManageCategories" runat="server" ResourceID="ManageCategories" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmPopupContactCategories.aspx', 450, 400, function () { document.forms[0].submit(); }); return false;" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Options" />
    <hc:HyperTabItem ID="Tab3" runat="server" ResourceID="Description" />
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Categories" />
  </hc:HyperTabStrip>
  <asp:UpdatePanel ID="UP0" runat="server"><ContentTemplate>
    <asp:HiddenField ID="txtPassedMessageID" runat="server" />
    <hc:HyperMultiPage ID="MP1" runat="server">
      <hc:HyperPageView ID="OptionsTab" runat="server">
        <hc:SettingsContainer runat="server">
          <hc:DropDownSetting ID="lstAccounts" runat="server" LabelResourceID="@Account" />
          <hc:TextSetting ID="SubjectBox" runat="server" LabelResourceID="@Subject" />
          <hc:ExtensibleSetting ID="EmailInfo" runat="server"><asp:TableCell runat="server"><asp:Literal ID="litEmailInfo" runat="server" /></asp:TableCell></hc:ExtensibleSetting>
          <wc:DateTimeSetting ID="TaskTimePicker" runat="server" LabelResourceID="@Due" />
          <hc:DropDownSetting ID="ReminderDropDown" runat="server" LabelResourceID="@Reminder" />
          <hc:DropDownSetting ID="ComboPriority" runat="server" LabelResourceID="@Priority" />
          <hc:DropDownSetting ID="ComboStatus" runat="server" LabelResourceID="@Status" AutoPostBack="true" OnSelectedIndexChanged="ComboStatus_SelectedIndexChanged" />
          <hc:DropDownSetting ID="ComboPercent" runat="server" LabelResourceID="@PercentComplete" AutoPostBack="true" OnSelectedIndexChanged="ComboPercent_SelectedIndexChanged" />
        </hc:SettingsContainer>
      </hc:HyperPageView>
      <hc:HyperPageView ID="DescriptionTab" runat="server"><ev:HtmlEditor ID="ckeditor" runat="server" /></hc:HyperPageView>
      <hc:HyperPageView ID="CategoriesTab" runat="server">
        <hc:SettingsContainer ID="tblCategories" runat="server" />
        <asp:TextBox ID="txtCategoryCount" runat="server" style="display:none" />
        <asp:TextBox ID="txtCategories" runat="server" style="display:none" />
        <asp:LinkButton ID="lnkRefresh" runat="server" />
      </hc:HyperPageView>
    </hc:HyperMultiPage>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
