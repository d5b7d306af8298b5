<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmDomainDetails" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="DeleteConfirmation" Src="~/Common/Controls/DeleteConfirmation.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuDomainDetails" runat="server">
    <wc:MenuItem ID="btnEdit" runat="server" />
    <wc:MenuItem ID="btnManage" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <uc:DeleteConfirmation ID="AP1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <ev:TiledItem ID="tiledDetails" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <ev:TiledItem ID="tiledStats" runat="server" />
  <ev:TiledItem ID="tiledThrottling" runat="server" />
  <ev:TiledItem ID="tiledPriority" runat="server" />
  <ev:TiledItem ID="tiledFeatures" runat="server" />
  <asp:LinkButton ID="lnkUpdate" runat="server" />
</asp:Content>
