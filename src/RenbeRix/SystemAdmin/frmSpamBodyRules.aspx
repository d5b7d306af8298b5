<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.SystemAdmin.frmSpamBodyRules" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="ButtonUpdatePanel" runat="server">
    <ContentTemplate>
      <wc:MenuBar ID="menuSpamRules" runat="server">
        <wc:MenuItem ID="btnNew" runat="server" />
        <wc:MenuItem ID="btnEdit" runat="server" />
        <wc:MenuItem ID="btnDelete" runat="server" />
      </wc:MenuBar>
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextSpamRules" runat="server" />
  <asp:UpdatePanel ID="RulesGridUpdatePanel" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="RulesGrid" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:LinkButton ID="lnkRefresh" runat="server" />
</asp:Content>
