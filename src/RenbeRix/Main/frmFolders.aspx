<%@ Page Language="C#" Inherits="RenbeRix.Main.frmFolders" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <table><tr><td ID="ButtonBarBlank" runat="server"><rx:IconBarSeparator ID="sep1" runat="server" /><rx:SkinTextImageButton ID="PropogateImageButton" runat="server" Visible="false" /></td></tr></table>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <table ID="FolderViewTable" runat="server">
    <tr><td><rx:SkinImage ID="Skinimage1" runat="server" /><ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" /><ev:CustomPageTitle ID="lblTitle" runat="server" /><asp:Label ID="CounterLabel" runat="server" /></td></tr>
    <tr><td>
      <ev:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false">
        <Columns>
          <asp:BoundColumn DataField="image" />
          <asp:BoundColumn DataField="name" Visible="false" />
          <asp:BoundColumn DataField="Folder" />
          <asp:BoundColumn DataField="ItemCount" />
          <asp:BoundColumn DataField="Size" />
          <asp:BoundColumn DataField="RenameLink" />
          <asp:BoundColumn DataField="SharingLink" />
          <asp:BoundColumn DataField="DeleteLink" />
        </Columns>
      </ev:HoverGrid>
    </td></tr>
    <tr ID="FooterLabel" runat="server"><td><asp:Label ID="NavigationLabel" runat="server" /></td></tr>
  </table>
</asp:Content>
