<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmNotes" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnNewNote" runat="server" ResourceIDGlobal="NewNote" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate><hc:HyperGrid ID="HyperGrid1" runat="server" /></ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="CntPH" runat="server">
  <asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
