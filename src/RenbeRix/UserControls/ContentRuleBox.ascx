<%@ Control Language="C#" AutoEventWireup="false" Inherits="RenbeRix.UserControls.ContentRuleBox" %>
<%@ Register TagPrefix="wc2" Namespace="EvbeDex.WebControls" Assembly="RenbeRix" %>
<table>
  <tr id="pnlRuleType" runat="server"><td>Rule Type</td><td>
    <asp:DropDownList ID="lstRuleType" runat="server">
      <asp:ListItem>Subject</asp:ListItem>
      <asp:ListItem>From Address</asp:ListItem>
      <asp:ListItem>To Address</asp:ListItem>
      <asp:ListItem>Sender</asp:ListItem>
      <asp:ListItem>Body</asp:ListItem>
      <asp:ListItem>Header</asp:ListItem>
      <asp:ListItem>Sending Server IP</asp:ListItem>
      <asp:ListItem>Spam</asp:ListItem>
    </asp:DropDownList></td></tr>
  <tr id="pnlSearchString" runat="server"><td>Search String</td><td><wc2:ValidatedTextBox ID="txtText" runat="server" /></td></tr>
  <tr id="pnlCondition" runat="server"><td>Condition</td><td>
    <asp:DropDownList ID="lstCondition" runat="server">
      <asp:ListItem>Contains</asp:ListItem>
      <asp:ListItem>Doesnt Contain</asp:ListItem>
      <asp:ListItem>Equals</asp:ListItem>
      <asp:ListItem>Doesnt Equal</asp:ListItem>
      <asp:ListItem>Begins With</asp:ListItem>
      <asp:ListItem>Ends With</asp:ListItem>
    </asp:DropDownList></td></tr>
  <tr id="pnlSpamWeight" runat="server"><td>Spam Weight</td><td><wc2:ValidatedTextBox ID="txtSpamWeight" runat="server" CheckIsPositiveInt="true" /> <asp:Label ID="lblSpamList" runat="server" /></td></tr>
  <tr id="pnlActions" runat="server"><td>Action</td><td>
    <asp:DropDownList ID="lstActions" runat="server" AutoPostBack="true">
      <asp:ListItem>Delete Message</asp:ListItem>
      <asp:ListItem>Forward Message</asp:ListItem>
      <asp:ListItem>Bounce Message to Sender</asp:ListItem>
      <asp:ListItem>Move to Folder</asp:ListItem>
    </asp:DropDownList></td></tr>
  <tr id="pnlForwardAddress" runat="server"><td>Forward Address</td><td><wc2:ValidatedTextBox ID="txtForwardAddress" runat="server" CheckIsEmail="true" /></td></tr>
  <tr id="pnlFolders" runat="server"><td>Folder</td><td><asp:DropDownList ID="lstFolders" runat="server" /></td></tr>
</table>
<asp:LinkButton ID="btnCancel" runat="server" Text="Cancel" />
<asp:LinkButton ID="btnNext" runat="server" Text="Next" />
<asp:LinkButton ID="btnAdd" runat="server" Text="Add" />
