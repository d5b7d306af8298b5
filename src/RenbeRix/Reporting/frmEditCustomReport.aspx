<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Reports.frmEditCustomReport" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuCustomReport" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" />
    <wc:MenuItem ID="reportItemGroup" runat="server" />
    <wc:MenuItem ID="btnAdd" runat="server" />
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnDelete" runat="server" />
    <wc:MenuItem ID="btnCancel" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="tabEditCustomReport" runat="server" />
    <hc:HyperTabItem ID="tabEditReportItems" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextReportItems" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:HyperMultiPage ID="MP1" runat="server">
        <hc:HyperPageView ID="PV1" runat="server">
          <hc:SettingsContainer ID="SettingsContainer1" runat="server">
            <hc:TextSetting ID="txtName" runat="server" />
            <hc:DropDownSetting ID="drpDateRange" runat="server" />
          </hc:SettingsContainer>
        </hc:HyperPageView>
        <hc:HyperPageView ID="PV2" runat="server" />
      </hc:HyperMultiPage>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
  <asp:LinkButton ID="RefreshGridLink" runat="server" />
</asp:Content>
