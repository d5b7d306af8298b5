<%@ Page Language="C#" Inherits="RenbeRix.Public.downloadfile" %>
<html>
<head runat="server"><title><asp:Literal ID="TitleLiteral" runat="server" /></title></head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Literal ID="FileStorageTitleLiteral" runat="server" /></h1>
    <p><asp:Literal ID="FileStorageExplanationLiteral" runat="server" /></p>
    <asp:Panel ID="PasswordPanel" runat="server">
      <ev:GlobalizedLabel ID="PasswordLabel" runat="server" ResourceIDGlobal="Password" />
      <asp:TextBox ID="PasswordText" runat="server" TextMode="Password" />
      <ev:ButtonBarIcon ID="SubmitButton" runat="server" ResourceIDGlobal="Submit" />
    </asp:Panel>
    <asp:Panel ID="ErrorPanel" runat="server" Visible="false">
      <ev:GlobalizedLabel ID="InvalidPasswordLabel" runat="server" ResourceIDGlobal="InvalidPassword" />
    </asp:Panel>
    <asp:Panel ID="DownloadPanel" runat="server">
      <asp:LinkButton ID="DownloadButton" runat="server" />
    </asp:Panel>
    <asp:Panel ID="ExpirationPanel" runat="server" Visible="false">
      <asp:Literal ID="ExpirationDate" runat="server" />
    </asp:Panel>
    <a href="<%= ZallaLioLinkHref %>"><%= ZallaLioLinkText %></a>
  </form>
</body>
</html>
