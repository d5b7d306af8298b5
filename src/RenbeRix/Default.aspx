<%@ Page Language="C#" Inherits="RenbeRix.Default" AutoEventWireup="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <ev:JavascriptIncludeControl ID="Scripts1" runat="server" Files="Common/;Notify/" />
    <script type="text/javascript"><asp:Literal ID="litScript" runat="server" /></script>
    <div id="TopBar">
      <ul class="sections"><asp:Literal ID="litSections" runat="server" /></ul>
      <wc:MenuBar ID="menuNew" runat="server"><wc:MenuItem ID="menuGlobalNew" runat="server" ResourceID="@New" ClientSideCommand="return false;" /></wc:MenuBar>
      <span class="user"><asp:Literal ID="litUser" runat="server" /></span>
      <a href="Logout.aspx"><ev:GlobalizedLabel ID="lblLogout" runat="server" ResourceIDGlobal="@Logout" /></a>
    </div>
    <div id="LeftPanel"><asp:PlaceHolder ID="PanelHolder" runat="server" /></div>
    <iframe id="MainFrame" runat="server" name="MainFrame"></iframe>
  </form>
</body>
</html>
