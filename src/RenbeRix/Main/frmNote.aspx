<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmNote" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuContact" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnManageCategories" runat="server" ResourceID="ManageCategories" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmPopupContactCategories.aspx', 450, 400, function () { document.forms[0].submit(); }); return false;" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Options" />
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Categories" />
  </hc:HyperTabStrip>
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate>
    <hc:HyperMultiPage ID="MP1" runat="server">
      <hc:HyperPageView ID="OptionsTab" runat="server">
        <hc:SettingsContainer runat="server">
          <hc:DropDownSetting ID="lstAccounts" runat="server" LabelResourceID="@Account" />
          <hc:DropDownSetting ID="lstColors" runat="server" LabelResourceID="@Color" />
        </hc:SettingsContainer>
        <ev:HtmlEditor ID="ckeditor" runat="server" />
      </hc:HyperPageView>
      <hc:HyperPageView ID="CategoriesTab" runat="server">
        <hc:SettingsContainer ID="tblCategories" runat="server" />
        <asp:TextBox ID="txtCategoryCount" runat="server" style="display:none" />
        <asp:TextBox ID="txtCategories" runat="server" style="display:none" />
        <asp:LinkButton ID="lnkRefresh" runat="server" />
      </hc:HyperPageView>
    </hc:HyperMultiPage>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
