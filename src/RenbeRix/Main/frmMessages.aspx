<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMessages" MasterPageFile="~/MasterPages/Default/InnerSplit.master" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/UserControls/SearchBar.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel2" runat="server">
    <ContentTemplate>
      <wc:MenuBar ID="menuMessages" runat="server">
        <wc:MenuItem ID="btnNewMessage" runat="server" ResourceID="@NewMessage" Mode="ClientSide" />
        <wc:MenuItem ID="btnOpen" runat="server" ResourceID="@Open" Visible="false" Mode="ClientSide" ClientSideCommand="OpenSelected();" />
        <wc:MenuItem ID="menuActions" runat="server" ResourceID="@Actions">
          <wc:MenuItem ID="menuMark" runat="server" ResourceID="@Mark">
            <wc:MenuItem ID="menuMarkRead" runat="server" ResourceID="@Read" Value="*READ" />
            <wc:MenuItem ID="menuMarkUnread" runat="server" ResourceID="@Unread" Value="*UNREAD" />
            <wc:MenuItem ID="menuMarkFlagged" runat="server" ResourceID="@Flagged" Value="*MARKFLAGGED" />
            <wc:MenuItem ID="menuMarkNotFlagged" runat="server" ResourceID="@NotFlagged" Value="*UNMARKFLAGGED" />
            <wc:MenuItem ID="menuMarkSpam" runat="server" ResourceID="@Spam" Value="*MARKSPAM" />
            <wc:MenuItem ID="menuMarkNotSpam" runat="server" ResourceID="@NotSpam" Value="*UNMARKSPAM" />
          </wc:MenuItem>
          <wc:MenuItem ID="menuMove" runat="server" ResourceID="@Move" Mode="ClientSide" />
          <wc:MenuItem ID="menuForward" runat="server" ResourceID="@Forward" Value="*FORWARD" />
          <wc:MenuItem ID="menuBlockSender" runat="server" ResourceID="@BlockSender" Value="*BLOCKSENDER" />
          <wc:MenuItem ID="menuUnblockSender" runat="server" ResourceID="@UnblockSender" Value="*UNBLOCKSENDER" />
        </wc:MenuItem>
        <wc:MenuItem ID="menuDeleteActions" runat="server" ResourceID="@Delete" Mode="ClientSide">
          <wc:MenuItem ID="menuDelete" runat="server" ResourceID="@Delete" Mode="ClientSide" />
          <wc:MenuItem ID="menuUndelete" runat="server" ResourceID="@Undelete" Value="*UNDELETE" />
          <wc:MenuItem ID="menuPurge" runat="server" ResourceID="@Purge" Mode="ClientSide" />
          <wc:MenuItem ID="menuDeleteAll" runat="server" ResourceID="@DeleteAll" Mode="ClientSide" />
        </wc:MenuItem>
        <wc:MenuItem ID="menuViewActions" runat="server" ResourceID="@View">
          <wc:MenuItem ID="menuRefresh" runat="server" ResourceID="@Refresh" />
          <wc:MenuItem ID="menuFilter" runat="server" ResourceID="@Filter">
            <wc:MenuItem ID="menuFilterRead" runat="server" ResourceID="@Read" />
            <wc:MenuItem ID="menuFilterReplied" runat="server" ResourceID="@Replied" />
            <wc:MenuItem ID="menuFilterForwarded" runat="server" ResourceID="@Forwarded" />
          </wc:MenuItem>
          <wc:MenuItem ID="menuSeparator" runat="server" Mode="Separator" />
          <wc:MenuItem ID="menuClear" runat="server" ResourceID="@ClearFilter" Value="*FILTERCLEAR" />
        </wc:MenuItem>
        <wc:MenuItem ID="btnRefresh" runat="server" ResourceID="@Refresh" />
        <wc:MenuItem ID="btnDelete" runat="server" ResourceID="@Delete" HyperGridID="HyperGrid1" />
      </wc:MenuBar>
    </ContentTemplate>
  </asp:UpdatePanel>
  <wc:MenuContext ID="contextMenuMessages" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ShPH" runat="server">
  <div><a id="altSearchLoc" runat="server"></a></div>
  <asp:Literal ID="ShareLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SuperHyperGrid ID="HyperGrid1" runat="server" />
      <asp:LinkButton ID="lnkToggleFlag" runat="server" />
      <asp:HiddenField ID="hfToggleFlagGuid" runat="server" />
      <asp:LinkButton ID="lnkMoveFolder" runat="server" />
      <asp:HiddenField ID="hfSelectedFolder" runat="server" />
      <asp:HiddenField ID="SessionKey" runat="server" />
      <asp:LinkButton ID="btnDoFilter" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
  <uc:SearchBar ID="searchBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <script type="text/javascript">
    function ToggleFlag(guid) { document.getElementById('<%= hfToggleFlagGuid.ClientID %>').value = guid; __doPostBack('<%= lnkToggleFlag.UniqueID %>', ''); }
    function SpawnMoveModal() { SpawnHyperWindow('frmMoveMessage.aspx', 400, 400, function (folder) { if (folder == null) return; document.getElementById('<%= hfSelectedFolder.ClientID %>').value = folder; __doPostBack('<%= lnkMoveFolder.UniqueID %>', ''); }); }
  </script>
</asp:Content>
