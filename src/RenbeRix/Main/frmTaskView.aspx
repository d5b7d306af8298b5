<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.Main.frmTaskView" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuTaskView" runat="server">
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:TiledItem ID="tiledTask" runat="server" />
  <ev:TiledItem ID="tiledNotes" runat="server" />
</asp:Content>
