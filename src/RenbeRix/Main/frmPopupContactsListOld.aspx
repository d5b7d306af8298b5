<%@ Page Language="C#" Inherits="RenbeRix.Main.frmPopupContactsListOld" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <input type="hidden" name="doit" value="" />
  <script type="text/javascript">function okclick() { var f = document.forms[0]; f.doit.value = 'true'; f.submit(); }</script>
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
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@EmailAddress" />
  <table id="Table1" runat="server">
    <tr id="Tr1" runat="server">
      <td><rx:SkinTextImageButton ID="OKImageButton" runat="server" /></td>
      <td><rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" /></td>
    </tr>
  </table>
  <asp:Label ID="lblStuff" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnSubmit" runat="server" />
</asp:Content>
