<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenbeRix.UserControls.Calendar.CalendarDaily" %>
<div class="cal-wrapper">
  <table id="tblAllDay" runat="server"><tr><td id="cellAllDay" runat="server"></td></tr></table>
  <table id="tblDaily">
    <asp:Repeater ID="rptDaily" runat="server"><ItemTemplate><tr><td><%# Eval("Text") %></td><td id="tblDaily_Hour<%# Eval("HourNum") %>"></td></tr></ItemTemplate></asp:Repeater>
  </table>
  <ev:ScriptBlock ID="ScriptBlock1" runat="server" />
</div>
