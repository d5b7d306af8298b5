<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmBindings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuBindings" runat="server">
    <wc:MenuItem ID="btnEdit" runat="server" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuBindings" runat="server" />
  <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
          <asp:LinkButton ID="lnkRefresh" runat="server" />
        </ContentTemplate>
      </asp:UpdatePanel>
    </ContentTemplate>
  </asp:UpdatePanel>
  <hc:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
