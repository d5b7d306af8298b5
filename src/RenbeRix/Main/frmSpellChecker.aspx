<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmSpellChecker" %>
<html>
<head runat="server"><title><%= Title %></title></head>
<body>
  <form id="form1" runat="server">
    <RapidSpellWeb:RapidSpellWeb ID="rapidSpellWeb" runat="server" />
  </form>
</body>
</html>
