<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.ListAdmin.frmMailListAdministration" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cy" Namespace="CYBERAKT.WebControls.Navigation" Assembly="CYBERAKT.WebControls.Navigation" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cy:ASPnetMenu ID="WinXpMenu" runat="server" />
  <asp:Label ID="lblAltMenu" runat="server" />
  <asp:DataGrid ID="dgOutput" runat="server" AutoGenerateColumns="false" ShowFooter="true">
    <Columns>
      <asp:BoundColumn DataField="name" HeaderText="Name" />
      <asp:BoundColumn DataField="moderator" HeaderText="Moderator" />
      <asp:BoundColumn DataField="description" HeaderText="Description" />
      <asp:TemplateColumn>
        <ItemTemplate>
          <asp:DropDownList ID="lstAction" runat="server">
            <asp:ListItem Value=""></asp:ListItem>
            <asp:ListItem Value="frmAddEditList.aspx?listname={0}">Settings</asp:ListItem>
            <asp:ListItem Value="frmSubscriberManagement.aspx?listname={0}">Subscribers</asp:ListItem>
            <asp:ListItem Value="frmSubscriberManagement.aspx?listname={0}&amp;filetype=digest">Digest subscribers</asp:ListItem>
            <asp:ListItem Value="frmSubscriberManagement.aspx?listname={0}&amp;filetype=poster">Posters</asp:ListItem>
            <asp:ListItem Value="frmSubscriberManagement.aspx?listname={0}&amp;filetype=kill">Blocked posters</asp:ListItem>
            <asp:ListItem Value="frmEditDigestOptions.aspx?listname={0}">Digest options</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=header">Header</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=footer">Footer</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=digestheader">Digest header</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=digestfooter">Digest footer</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=digestseparator">Digest separator</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=help">Help file</asp:ListItem>
            <asp:ListItem Value="frmEditFile.aspx?listname={0}&amp;filetype=subscribe">Subscribe file</asp:ListItem>
            <asp:ListItem Value="deletelist">Delete list</asp:ListItem>
          </asp:DropDownList>
          <asp:LinkButton ID="btnGo" runat="server" Text="Go" OnCommand="dgOutput_btnGo_Click" CommandArgument='<%# Eval("nameEncoded") %>' />
        </ItemTemplate>
      </asp:TemplateColumn>
    </Columns>
  </asp:DataGrid>
  <asp:LinkButton ID="btnAddList" runat="server" Text="AddList" />
  <asp:Label ID="lblCommandAddress" runat="server" />
  <rx:YesNoDialog ID="ucYesNoDialog" runat="server" Visible="false" />
</asp:Content>
