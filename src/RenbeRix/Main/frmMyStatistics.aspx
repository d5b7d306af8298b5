<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMyStatistics" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="StartDate" />
  <rx:PopupCalendar ID="calStartDate" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="EndDate" />
  <rx:PopupCalendar ID="calEndDate" runat="server" />
  <rx:SkinTextImageButton ID="GetReportButton" runat="server" />
  <table id="UserStatsTable" runat="server" visible="false"><tr><td>
    <ev:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false">
      <Columns>
        <asp:BoundColumn DataField="MessagesReceived" />
        <asp:BoundColumn DataField="MessagesSent" />
        <asp:BoundColumn DataField="BytesReceivedFriendly" />
        <asp:BoundColumn DataField="BytesSentFriendly" />
        <asp:BoundColumn DataField="SpaceUsedFriendly" />
      </Columns>
    </ev:HoverGrid>
  </td></tr></table>
</asp:Content>
