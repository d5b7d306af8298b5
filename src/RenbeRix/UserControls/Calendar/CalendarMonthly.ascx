<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Calendar.CalendarMonthly" %>
<table id="tblMonthlyHeader" runat="server"><tr>
  <td id="cellMonthHeader1" runat="server"></td><td id="cellMonthHeader2" runat="server"></td><td id="cellMonthHeader3" runat="server"></td><td id="cellMonthHeader4" runat="server"></td><td id="cellMonthHeader5" runat="server"></td><td id="cellMonthHeader6" runat="server"></td><td id="cellMonthHeader7" runat="server"></td>
</tr></table>
<table id="tblMonthly" runat="server"></table>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
