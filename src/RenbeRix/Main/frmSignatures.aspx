<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSignatures" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuSignatures" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="@Save" />
    <wc:MenuItem ID="btnAdd" runat="server" ResourceID="@Add" Mode="ClientSide" />
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="@Edit" Mode="ClientSide" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="grdSignatures" />
  </wc:MenuBar>
  <wc:MenuContext ID="contextMenuSignatures" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="tabOptions" runat="server" ResourceID="Options" />
    <hc:HyperTabItem ID="tabSignatureGrid" runat="server" ResourceID="Signatures" />
  </hc:HyperTabStrip>
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="OptionsView" runat="server">
      <hc:SettingsContainer ID="scUserSignatures" runat="server">
        <hc:DropDownSetting ID="lstUserPrimarySignature" runat="server" />
      </hc:SettingsContainer>
      <hc:SettingsContainer ID="scDomainSignatures" runat="server">
        <hc:DropDownCheckBoxSetting ID="lstDomainPrimarySignature" runat="server" />
      </hc:SettingsContainer>
    </hc:HyperPageView>
    <hc:HyperPageView ID="GridView" runat="server">
      <hc:HyperGrid ID="grdSignatures" runat="server" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </hc:HyperPageView>
  </hc:HyperMultiPage>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">function DoubleClick(url) { SpawnHyperWindow(url, 625, 485, UpdateGrid); } function TabChanged() { }</script>
</asp:Content>
