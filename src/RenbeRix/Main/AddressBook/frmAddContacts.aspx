<%@ Page Language="C#" Inherits="RenbeRix.Main.frmAddContacts" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:LinkButton ID="btnSave" runat="server" Text="Save" />
  <asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <asp:DropDownList ID="lstSearchType" runat="server" />
  <asp:TextBox ID="txtSearchString" runat="server" />
  <asp:LinkButton ID="btnSearch" runat="server" Text="Search" />
  <asp:LinkButton ID="btnRefresh" runat="server" Text="Refresh" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:Label ID="lblSpaceUsed" runat="server" />
  <table>
    <tr id="trMain" runat="server"><td>
      <asp:DataGrid ID="dgMain" runat="server" AutoGenerateColumns="false">
        <Columns>
          <asp:TemplateColumn><ItemTemplate> <asp:CheckBox ID="chkAdd" runat="server" /></ItemTemplate></asp:TemplateColumn>
          <asp:BoundColumn HeaderText="Email Address" DataField="email" />
          <asp:TemplateColumn HeaderText="First Name"><ItemTemplate> <asp:TextBox ID="txtFirstName" runat="server" /></ItemTemplate></asp:TemplateColumn>
          <asp:TemplateColumn HeaderText="Last Name"><ItemTemplate> <asp:TextBox ID="txtLastName" runat="server" /></ItemTemplate></asp:TemplateColumn>
        </Columns>
      </asp:DataGrid>
    </td></tr>
  </table>
</asp:Content>
