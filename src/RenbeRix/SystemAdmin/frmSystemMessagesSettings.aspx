<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmSystemMessagesSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server">
    <hc:HyperTabItem ID="MessagesTab" runat="server" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperPageView ID="PageViewSystemMessages" runat="server" />
  <asp:LinkButton ID="lnkRefresh" runat="server" />
  <hc:HyperGrid ID="SystemMessagesGrid" runat="server" />
  <wc:MenuContext ID="contextSysMessages" runat="server" />
  <wc:MenuItem ID="btnEdit" runat="server" />
</asp:Content>
