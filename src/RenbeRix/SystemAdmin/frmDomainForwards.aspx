<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmDomainForwards" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="titleControl" runat="server" />
  <ComponentArt:TabStrip ID="TabStrip1" runat="server" />
  <ComponentArt:MultiPage ID="MultiPage1" runat="server" />
  <table id="ListTable" runat="server"><tr><td>
    <rx:SkinTextImageButton ID="AddServerButton" runat="server" NavigateURL="frmDomainForwards.aspx?add=true" />
    <ev:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false">
      <Columns>
        <asp:TemplateColumn><ItemTemplate><img src='<%# Eval("img") %>' alt="" /></ItemTemplate></asp:TemplateColumn>
        <asp:HyperLinkColumn DataTextField="Item" DataNavigateUrlField="editURL" />
        <asp:BoundColumn DataField="deletelink" />
      </Columns>
    </ev:HoverGrid>
  </td></tr></table>
  <table id="AddTable" runat="server" visible="false"><tr><td>
    <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
    <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
    <asp:TextBox ID="TargetBox" runat="server" />
    <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
    <asp:TextBox ID="DomainsList" runat="server" TextMode="MultiLine" />
    <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
    <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
    <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" NavigateURL="frmDomainForwards.aspx" />
  </td></tr></table>
</asp:Content>
