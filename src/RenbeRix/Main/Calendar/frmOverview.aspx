<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Calendar.frmOverview" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="AddEventButton" runat="server" ResourceIDGlobal="NewEvent" />
  <ev:ButtonBarIcon ID="OutlookButton" runat="server" ResourceIDGlobal="AddToOutlook" />
  <ev:ButtonBarIcon ID="PrintButton" runat="server" ResourceIDGlobal="Print" />
  <ev:ButtonBarIcon ID="PreviousImageButton" runat="server" ResourceIDGlobal="Previous" />
  <ev:ButtonBarIcon ID="NextImageButton" runat="server" ResourceIDGlobal="Next" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="ShareLiteral" runat="server" />
  <hc:HyperMenu ID="rightClickMenu" runat="server"><Items><hc:HyperMenuItem ID="menuEdit" ResourceID="Edit" /><hc:HyperMenuItem ID="menuDelete" ResourceID="Delete" /></Items></hc:HyperMenu>
  <asp:HiddenField ID="MenuID" runat="server" />
  <telerik:RadSplitter ID="RadSplitter1" runat="server" />
    <telerik:RadPane ID="ContentLeftPanel" runat="server" />
      <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
        <asp:LinkButton ID="lnkRefresh" runat="server" />
        <table id="CalendarTable" runat="server">
          <tr id="dayView" runat="server"><td><asp:Literal ID="dayLiteral" runat="server" /></td></tr>
          <tr id="multiDaysView" runat="server"><td>
            <asp:Repeater ID="multiDaysRepeater" runat="server"><ItemTemplate>
              <div class="day"><%# Eval("dayOfWeek") %> <%# Eval("day") %><div class="events"><%# Eval("events") %></div></div>
            </ItemTemplate></asp:Repeater>
          </td></tr>
          <tr id="monthView" runat="server"><td><telerik:RadCalendar ID="MainCalendar" runat="server" /></td></tr>
        </table>
      </ContentTemplate></asp:UpdatePanel>
    <telerik:RadSplitBar ID="VertSplit1" runat="server" />
    <telerik:RadPane ID="ContentRightPanel" runat="server" />
      <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
        <telerik:RadCalendar ID="CalNav" runat="server" />
        <telerik:RadCalendar ID="CalPreview" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" /><asp:Image ID="monthSelectImage" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" /><asp:Image ID="weekSelectImage" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
        <ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
      </ContentTemplate></asp:UpdatePanel>
</asp:Content>
