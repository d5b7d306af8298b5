<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.Calendar.frmEvent" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuEvent" runat="server"><wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" /></wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer runat="server">
    <hc:TextSetting ID="txtSubject" runat="server" LabelResourceID="@Subject" RequiresValue="true" />
    <hc:TextSetting ID="txtLocation" runat="server" LabelResourceID="@Location" />
    <wc:DateTimeSetting ID="EventTimePicker" runat="server" LabelResourceID="@When" />
    <hc:CheckBoxSetting ID="chkAllDay" runat="server" LabelResourceID="@AllDayEvent" />
    <hc:DropDownSetting ID="ddRecurrence" runat="server" LabelResourceID="@Recurrence" />
    <hc:TextSetting ID="txtOccurrences" runat="server" LabelResourceID="@EndAfter" />
    <hc:DropDownSetting ID="ddReminder" runat="server" LabelResourceID="@Reminder" />
    <hc:TextSetting ID="txtDescription" runat="server" LabelResourceID="@Description" />
  </hc:SettingsContainer>
</asp:Content>
