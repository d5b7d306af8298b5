<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMoveMessage" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="selectedFolder" runat="server" />
  <hc:HyperTreeView ID="treeFolders" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup(); return false;" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">
    // A folder clicked in the tree (or the one the page selected) is the one OK hands back: its folder attribute
    // (own folders' path, shared ones' "id*owner"); placeholder parents have none.
    (function () {
      var tree = document.getElementById('<%= treeFolders.ClientID %>'), field = document.getElementById('<%= selectedFolder.ClientID %>');
      var selected = tree.querySelector('li.htvSelected');
      if (selected && !field.value) field.value = selected.getAttribute('folder');
      tree.addEventListener('click', function (e) {
        var node = e.target.closest('li');
        if (!node || !node.getAttribute('folder')) return;
        if (selected) selected.classList.remove('htvSelected');
        (selected = node).classList.add('htvSelected');
        field.value = node.getAttribute('folder');
      });
    })();
  </script>
</asp:Content>
