<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.Calendar.frmReminder" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <table id="ListMessagesTable" runat="server">
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:Label ID="EventSubjectLabel" runat="server" /></td></tr>
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@Attendees" /></td><td><asp:Label ID="EventAttendeesLabel" runat="server" /></td></tr>
    <tr><td><ev:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@When" /></td><td><asp:Label ID="EventWhenLabel" runat="server" /></td></tr>
    <tr><td><ev:GlobalizedLabel ID="Where" runat="server" ResourceIDPage="Where" /></td><td><asp:Label ID="EventWhereLabel" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="DescriptionLabel" runat="server" /></td></tr>
  </table>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <rx:SkinTextImageButton ID="BackImageButton" runat="server" ResourceIDGlobal="@Back" />
  <rx:SkinTextImageButton ID="DismissImageButton" runat="server" ResourceIDGlobal="@Dismiss" />
  <rx:SkinTextImageButton ID="SnoozeButton" runat="server" ResourceIDGlobal="@Snooze" />
  <rx:IconBarSeparator ID="IconBarSeparator1" runat="server" />
  <asp:DropDownList ID="SnoozeDropDown" runat="server" />
</asp:Content>
