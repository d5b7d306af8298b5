<%@ Page Language="C#" Inherits="RenbeRix.Main.frmMessagePrint" MasterPageFile="~/MasterPages/Default/InnerPreview.master" %>
<asp:Content ContentPlaceHolderID="TPH" runat="server">
  <hc:HyperTabStrip ID="tabSection" runat="server">
    <hc:HyperTabItem ID="tabMessage" runat="server" ResourceID="@Message" />
  </hc:HyperTabStrip>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <rx:MessageContents ID="MessageContents" runat="server" />
</asp:Content>
