<%@ Page Language="C#" Inherits="RenbeRix.Public.list" %>
<html>
<head runat="server"><title>List</title></head>
<body>
  <form id="form1" runat="server">
    <ev:ButtonBarIcon ID="SubscribeButton" runat="server" ResourceIDGlobal="Subscribe" />
    <ev:ButtonBarIcon ID="UnsubscribeButton" runat="server" ResourceIDGlobal="Unsubscribe" />
  </form>
</body>
</html>
