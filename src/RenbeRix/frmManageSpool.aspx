<%@ Page Language="C#" Inherits="RenbeRix.frmManageSpool" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:LinkButton ID="btnRefresh" runat="server" Text="Refresh" />
  <asp:DropDownList ID="lstListLength" runat="server">
    <asp:ListItem>100</asp:ListItem>
    <asp:ListItem>500</asp:ListItem>
    <asp:ListItem>1000</asp:ListItem>
  </asp:DropDownList>
  <asp:DataGrid ID="dgMessages" runat="server" AutoGenerateColumns="false" AllowSorting="true" ShowFooter="true">
    <Columns>
      <asp:TemplateColumn><ItemTemplate> <asp:CheckBox ID="chkSelect" runat="server" /></ItemTemplate></asp:TemplateColumn>
      <asp:BoundColumn DataField="url" HeaderText="filename" SortExpression="filename" />
      <asp:BoundColumn DataField="filename" Visible="true" />
      <asp:BoundColumn DataField="from" HeaderText="from" SortExpression="from" />
      <asp:BoundColumn DataField="status" HeaderText="status" SortExpression="status" />
      <asp:BoundColumn DataField="sizefriendly" HeaderText="size" SortExpression="size" />
      <asp:BoundColumn DataField="deliveredratio" HeaderText="deliveredratio" SortExpression="completed" />
      <asp:BoundColumn DataField="deliveryattempts" HeaderText="deliveryattempts" SortExpression="deliveryattempts" />
      <asp:BoundColumn DataField="timeinspoolfriendly" HeaderText="timeinspool" SortExpression="timeinspool" />
      <asp:BoundColumn DataField="nextdeliveryattemptfriendly" HeaderText="nextdeliveryattempt" SortExpression="nextdeliveryattempt" />
    </Columns>
  </asp:DataGrid>
  <asp:DropDownList ID="lstRefresh" runat="server">
    <asp:ListItem>0</asp:ListItem>
    <asp:ListItem>30</asp:ListItem>
    <asp:ListItem>60</asp:ListItem>
  </asp:DropDownList>
  <asp:ListBox ID="lbMessages" runat="server" Visible="false" />
  <asp:Label ID="lblFileName" runat="server" />
  <asp:Label ID="lblIsProcessing" runat="server" />
  <asp:Label ID="lblIsWriting" runat="server" />
  <asp:Label ID="lblSize" runat="server" />
  <asp:Label ID="lblDeliveryAttempts" runat="server" />
  <asp:Label ID="lblSuccess" runat="server" />
  <asp:Label ID="lblPending" runat="server" />
  <asp:LinkButton ID="btnPushMessageDelivery" runat="server" Visible="false" />
  <asp:LinkButton ID="btnRemoveMessage" runat="server" Visible="false" />
  <asp:Label ID="lblTotalCount" runat="server" />
  <asp:LinkButton ID="btnDeselectAll" runat="server" Text="Deselect all" />
  <asp:LinkButton ID="btnDoAction" runat="server" Text="Go" />
  <asp:LinkButton ID="btnSelectAll" runat="server" Text="Select all" />
  <asp:DropDownList ID="lstActions" runat="server">
    <asp:ListItem Value="">-</asp:ListItem>
    <asp:ListItem>delete</asp:ListItem>
    <asp:ListItem>force</asp:ListItem>
    <asp:ListItem>clearall</asp:ListItem>
  </asp:DropDownList>
  <asp:LinkButton ID="btnClearAllMessages" runat="server" Visible="false" />
</asp:Content>
