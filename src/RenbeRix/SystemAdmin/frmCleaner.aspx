<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmCleaner" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="btnSave" runat="server" />
  <asp:Label ID="results" runat="server" />
  <asp:LinkButton ID="RefreshButton" runat="server" />
  <asp:LinkButton ID="CheckNowButton" runat="server" />
  <asp:Panel ID="RefreshPanel" runat="server" />
  <asp:Label ID="ResultsLabel" runat="server" />
  <asp:LinkButton ID="CancelButton" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <asp:LinkButton ID="UpdateBayesianStatsButton" runat="server" />
  <asp:LinkButton ID="ForceGarbageCollectionButton" runat="server" />
  <asp:CheckBox ID="ConvertOnlyInbox" runat="server" />
  <asp:LinkButton ID="FreeMemoryButton" runat="server" />
  <asp:LinkButton ID="CleanCacheButton" runat="server" />
  <asp:LinkButton ID="ToggleSpoolExeVisibilityButton" runat="server" />
  <asp:LinkButton ID="CheckandCleanButton" runat="server" />
  <asp:LinkButton ID="TestButton" runat="server" />
</asp:Content>
