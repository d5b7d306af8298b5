<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.IMAdmin.frmEditUserAccess" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:DataGrid ID="userDataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:TemplateColumn SortExpression="IsEnabled">
        <ItemTemplate>
          <asp:CheckBox ID="chkEnabled" runat="server" Checked='<%# DataBinder.Eval(Container.DataItem, "IsEnabled") %>' />
        </ItemTemplate>
      </asp:TemplateColumn>
      <asp:BoundColumn DataField="FirstName" SortExpression="FirstName" />
      <asp:BoundColumn DataField="LastName" SortExpression="LastName" />
      <asp:BoundColumn DataField="Email" SortExpression="Email" />
    </Columns>
  </asp:DataGrid>
</asp:Content>
