<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Calendar.CalendarWeekly" %>
<table id="tblWeeklyHeader" runat="server"><tr>
  <td id="cellWeeklyHeader1" runat="server"></td><td id="cellWeeklyHeader2" runat="server"></td><td id="cellWeeklyHeader3" runat="server"></td><td id="cellWeeklyHeader4" runat="server"></td><td id="cellWeeklyHeader5" runat="server"></td><td id="cellWeeklyHeader6" runat="server"></td><td id="cellWeeklyHeader7" runat="server"></td>
</tr></table>
<table id="tblWeekly" runat="server"><tr>
  <td id="cellWeekly1" runat="server"></td><td id="cellWeekly2" runat="server"></td><td id="cellWeekly3" runat="server"></td><td id="cellWeekly4" runat="server"></td><td id="cellWeekly5" runat="server"></td><td id="cellWeekly6" runat="server"></td><td id="cellWeekly7" runat="server"></td>
</tr></table>
<ev:ScriptBlock ID="ScriptBlock1" runat="server" />
