<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmContactView" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="RelatedItems" Src="~/UserControls/RelatedItems.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuContactView" runat="server">
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
    <wc:MenuItem ID="btnDownload" runat="server" ResourceID="Download" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperPane ID="paneContact" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
      <ContentTemplate>
        <asp:Image ID="imgContactPicture" runat="server" />
        <ev:TiledItem ID="tiledName" runat="server" />
        <ev:TiledItem ID="tiledPhone" runat="server" />
        <ev:TiledItem ID="tiledEmail" runat="server" />
        <ev:TiledItem ID="tiledHome" runat="server" />
        <ev:TiledItem ID="tiledCompany" runat="server" />
        <ev:TiledItem ID="tiledNotes" runat="server" />
        <ev:TiledItem ID="tiledCategories" runat="server" />
        <ev:TiledItem ID="tiledExtra" runat="server" />
        <asp:LinkButton ID="lnkUpdate" runat="server" />
      </ContentTemplate>
    </asp:UpdatePanel>
  </hc:HyperPane>
  <hc:HyperPane ID="paneRelated" runat="server">
    <uc:RelatedItems ID="relatedItems" runat="server" />
  </hc:HyperPane>
</asp:Content>
