<%@ Page Language="C#" Inherits="RenbeRix.Mobile.ViewMessage" MasterPageFile="~/MasterPages/mp_MobileMain.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h2><asp:Label ID="lblHeaderTitle" runat="server" /></h2>
  <asp:HiddenField ID="NavHistory" runat="server" />
  <asp:HiddenField ID="MoveFolderVal" runat="server" />
  <asp:HiddenField ID="QueryParameters" runat="server" />
  <asp:HiddenField ID="FolderParameters" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <asp:Literal ID="ltrlMessageView" runat="server" />
</asp:Content>
