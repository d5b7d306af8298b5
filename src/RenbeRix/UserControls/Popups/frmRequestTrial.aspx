<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Popups.frmRequestTrial" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" />
  <ev:ButtonBarIcon ID="btnNext" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="lblNote" runat="server" />
</asp:Content>
