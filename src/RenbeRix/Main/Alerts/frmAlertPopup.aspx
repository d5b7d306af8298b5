<%@ Page Language="C#" Inherits="RenbeRix.Main.Alerts.frmAlertPopup" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuReminder" runat="server">
    <wc:MenuItem ID="btnDismiss" runat="server" ResourceID="@Dismiss" />
    <wc:MenuItem ID="btnDismissAll" runat="server" ResourceID="@DismissAll" />
    <wc:MenuItem ID="menuSnooze" runat="server" ResourceID="@Snooze" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextUser" runat="server" />
  <wc:MenuContext ID="contextDomain" runat="server" />
  <wc:MenuContext ID="contextSystem" runat="server" />
  <wc:MenuContext ID="contextSnooze" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel" runat="server"><ContentTemplate>
    <hc:HyperTabStrip ID="TabStrip" runat="server">
      <hc:HyperTabItem ID="tabUser" runat="server" ResourceID="User" />
      <hc:HyperTabItem ID="tabDomain" runat="server" ResourceID="Domain" />
      <hc:HyperTabItem ID="tabSystem" runat="server" ResourceID="System" />
      <hc:HyperTabItem ID="tabSnooze" runat="server" ResourceID="Snoozed" />
    </hc:HyperTabStrip>
  </ContentTemplate></asp:UpdatePanel>
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate>
    <hc:HyperGrid ID="HyperGridUser" runat="server" />
    <hc:HyperGrid ID="HyperGridDomain" runat="server" />
    <hc:HyperGrid ID="HyperGridSystem" runat="server" />
    <hc:HyperGrid ID="HyperGridSnooze" runat="server" />
    <asp:Label ID="lblInfoUser" runat="server" />
    <asp:Label ID="lblInfoSystem" runat="server" />
    <asp:Label ID="lblInfoSnooze" runat="server" />
    <asp:Label ID="lblInfoDomain" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
