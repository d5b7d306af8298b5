<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmChatHistory" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Literal ID="litTranscript" runat="server" />
</asp:Content>
