<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.SystemAdmin.frmFailoverSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <wc:MenuContext ID="contextMenuFailoverSettings" runat="server" />
  <hc:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
  <ev:WarningMessage ID="FailoverNotEnabledWarning" runat="server" />
  <ev:WarningMessage ID="FailoverAddServerWarning" runat="server" />
</asp:Content>
