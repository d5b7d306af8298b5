<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMoveEvent" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="selectedCalendar" runat="server" />
  <hc:HyperTreeView ID="treeCalendars" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="ClosePopup(); return false;" />
  <ev:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@OK" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">
    // A calendar clicked in the tree (or the one the page selected) is the one OK hands back.
    (function () {
      var tree = document.getElementById('<%= treeCalendars.ClientID %>'), field = document.getElementById('<%= selectedCalendar.ClientID %>');
      var selected = tree.querySelector('li.htvSelected');
      if (selected && !field.value) field.value = selected.getAttribute('data-value');
      tree.addEventListener('click', function (e) {
        var node = e.target.closest('li[data-value]');
        if (!node) return;
        if (selected) selected.classList.remove('htvSelected');
        (selected = node).classList.add('htvSelected');
        field.value = node.getAttribute('data-value');
      });
    })();
  </script>
</asp:Content>
