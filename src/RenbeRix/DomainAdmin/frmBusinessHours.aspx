<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmBusinessHours" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnSave" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:SettingsContainer ID="scBusinessHours" runat="server">
    <rx:DateTimeRangeSetting ID="tfSunday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfMonday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfTuesday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfWednesday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfThursday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfFriday" runat="server" Mode="Time" CheckableLabel="true" />
    <rx:DateTimeRangeSetting ID="tfSaturday" runat="server" Mode="Time" CheckableLabel="true" />
  </hc:SettingsContainer>
</asp:Content>
