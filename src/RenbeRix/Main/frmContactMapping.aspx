<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmContactMapping" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuContact" runat="server"><wc:MenuItem ID="btnNext" runat="server" ResourceID="Next" /></wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <div id="tdMapFieldsContainer" runat="server"></div>
</asp:Content>
