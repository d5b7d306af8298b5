<%@ Page Language="C#" Inherits="RenbeRix.Main.frmComposeAddressesInner" AutoEventWireup="false" %>
<html>
<body>
<form id="Form1" runat="server">
  <input type="hidden" name="doit" value="" />
  <asp:DataGrid ID="dgContacts" runat="server" AutoGenerateColumns="false" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:TemplateColumn>
        <ItemTemplate>
          <asp:CheckBox ID="chkSelect" runat="server" />
        </ItemTemplate>
      </asp:TemplateColumn>
      <asp:BoundColumn HeaderText="First Name" DataField="firstname" SortExpression="firstname" />
      <asp:BoundColumn HeaderText="Last Name" DataField="lastname" SortExpression="lastname" />
      <asp:BoundColumn HeaderText="Email Address" DataField="email" SortExpression="email" />
    </Columns>
  </asp:DataGrid>
  <asp:LinkButton ID="btnSubmit" runat="server" Text="OK" />
  <asp:Label ID="lblStuff" runat="server" />
</form>
</body>
</html>
