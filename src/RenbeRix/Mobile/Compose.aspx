<%@ Page Language="C#" Inherits="RenbeRix.Mobile.Compose" MasterPageFile="~/MasterPages/mp_MobileMain.master" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <h2><asp:Label ID="lblHeaderTitle" runat="server" /></h2>
  <asp:HiddenField ID="NavHistory" runat="server" />
  <asp:HiddenField ID="QueryParameters" runat="server" />
  <asp:HiddenField ID="AccountVal" runat="server" />
  <asp:HiddenField ID="SignatureVal" runat="server" />
  <asp:HiddenField ID="OldSignatureVal" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
  <asp:Literal ID="ltrlComposeMessage" runat="server" />
</asp:Content>
