<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupContactsListInner" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <input type="hidden" name="doit" value="" />
  <ev:HoverGrid ID="HoverGridResults" runat="server" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:TemplateColumn>
        <ItemTemplate>
          <asp:CheckBox ID="chkSelect" runat="server" />
        </ItemTemplate>
      </asp:TemplateColumn>
      <asp:BoundColumn DataField="fullName" SortExpression="fullName" />
      <asp:BoundColumn DataField="email" SortExpression="email" />
    </Columns>
  </ev:HoverGrid>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnSubmit" runat="server" />
</asp:Content>
