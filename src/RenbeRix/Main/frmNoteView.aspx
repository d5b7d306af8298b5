<%@ Page Language="C#" Inherits="RenbeRix.Main.frmNoteView" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuViewContact" runat="server">
    <wc:MenuItem ID="btnEdit" runat="server" ResourceID="Edit" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:TiledItem ID="tiledDetails" runat="server" />
  <ev:TiledItem ID="tiledCategories" runat="server" />
  <asp:Literal ID="noteHeader" runat="server" />
  <asp:Literal ID="noteContent" runat="server" />
  <asp:LinkButton ID="lnkUpdate" runat="server" />
</asp:Content>
