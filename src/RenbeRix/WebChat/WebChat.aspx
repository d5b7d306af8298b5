<%@ Page Language="C#" Inherits="RenbeRix.WebChat.WebChat" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Chat</title></head>
<body>
  <form id="form1" runat="server">
    <div id="ChatWindow"></div>
    <script type="text/javascript">var chatSoundUrl = '<%= ChatSoundUrl %>'; var chatSoundsEnabled = <%= IsChatSoundsEnabled %>;</script>
  </form>
</body>
</html>
