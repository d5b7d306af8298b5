<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmContactQuickAdd" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:CheckBox ID="chkEnabled" runat="server" Visible="false" />
  <asp:CheckBox ID="chkLimit" runat="server" Visible="false" />
  <table><tr id="trMain" runat="server"><td>
  <ev:HoverGrid ID="HoverGridMain" runat="server">
    <Columns>
      <asp:TemplateColumn><ItemTemplate>
        <asp:CheckBox ID="chkAdd" runat="server" Checked="true" />
      </ItemTemplate></asp:TemplateColumn>
      <asp:BoundColumn DataField="email" />
      <asp:TemplateColumn><ItemTemplate>
        <asp:TextBox ID="txtFullName" runat="server" />
      </ItemTemplate></asp:TemplateColumn>
    </Columns>
  </ev:HoverGrid>
  </td></tr></table>
</asp:Content>
