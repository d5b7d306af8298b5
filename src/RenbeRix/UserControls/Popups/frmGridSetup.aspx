<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmGridSetup" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnDefaults" runat="server" ResourceIDGlobal="Defaults" />
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:LinkButton ID="lnkRefreshGrid" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
