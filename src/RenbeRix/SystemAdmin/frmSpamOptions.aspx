<%@ Page Language="C#" Inherits="RenbeRix.SystemAdmin.frmSpamOptions" AutoEventWireup="false" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <rx:SkinTextImageButton ID="Skintextimagebutton1" runat="server" />
  <asp:CheckBox ID="chkAllowDomainOverride" runat="server" /><br />
  <asp:CheckBox ID="chkSkipIntraDomainSpamCheck" runat="server" />
  <table id="Table1" runat="server">
    <tr><td>Low</td><td><asp:TextBox ID="WeightLow" runat="server" /></td><td><asp:DropDownList ID="DropDownListLow" runat="server" AutoPostBack="true" /></td></tr>
    <tr id="SubjectTextLowRow" runat="server"><td colspan="3"><asp:TextBox ID="TextBoxLow" runat="server" /></td></tr>
    <tr><td>Medium</td><td><asp:TextBox ID="WeightMedium" runat="server" /></td><td><asp:DropDownList ID="DropdownlistMedium" runat="server" AutoPostBack="true" /></td></tr>
    <tr id="SubjectTextMediumRow" runat="server"><td colspan="3"><asp:TextBox ID="TextBoxMed" runat="server" /></td></tr>
    <tr><td>High</td><td><asp:TextBox ID="WeightHigh" runat="server" /></td><td><asp:DropDownList ID="DropdownlistHigh" runat="server" AutoPostBack="true" /></td></tr>
    <tr id="SubjectTextHighRow" runat="server"><td colspan="3"><asp:TextBox ID="TextBoxHigh" runat="server" /></td></tr>
  </table>
  <asp:Repeater ID="WeightsRepeater" runat="server">
    <ItemTemplate><div><%# Eval("SpamCheck") %>: <%# Eval("Weight") %></div></ItemTemplate>
  </asp:Repeater>
</asp:Content>
