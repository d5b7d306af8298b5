<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSyncMLList" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarEditIcon ID="btnEditSyncML" runat="server" />
  <ev:ButtonBarDeleteIcon ID="btnDeleteSyncML" runat="server" />
  <ev:ButtonBarEditIcon ID="btnEditAddToOutlook" runat="server" />
  <ev:ButtonBarDeleteIcon ID="btnDeleteAddToOutlook" runat="server" />
  <ev:ButtonBarEditIcon ID="btnEditActiveSync" runat="server" />
  <ev:ButtonBarDeleteIcon ID="btnDeleteActiveSync" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="AddToOutlook" />
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="SyncML" />
    <hc:HyperTabItem ID="Tab3" runat="server" ResourceID="ActiveSync" />
  </hc:HyperTabStrip>
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu2" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu3" runat="server" />
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="pvAddToOutlook" runat="server">
      <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:HyperGrid ID="grdAddToOutlook" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
    <hc:HyperPageView ID="pvSyncML" runat="server">
      <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate><hc:HyperGrid ID="grdSyncML" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
    <hc:HyperPageView ID="pvActiveSync" runat="server">
      <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><hc:HyperGrid ID="grdActiveSync" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </hc:HyperPageView>
  </hc:HyperMultiPage>
</asp:Content>
