<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmHelp" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="Close" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:Label ID="InjectScript" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
  <asp:Literal ID="HelpForThisPage" runat="server" />
  <asp:Literal ID="HelpContents" runat="server" />
  <asp:Literal ID="HelpSearch" runat="server" />
  <asp:Literal ID="ProductName" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
  <a id="STLink" runat="server"></a>
</asp:Content>
