<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmListDigestSettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <ev:CustomPageTitle ID="Custompagetitle1" runat="server" />
  <rx:SkinTextImageButton ID="SaveTextImageButton" runat="server" />
  <rx:SkinTextImageButton ID="CancelTextImageButton" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
  <asp:Label ID="lblListName" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
  <asp:Label ID="lblDigestFolderSize" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
  <asp:Label ID="lblLastSendDate" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
  <ev:ValidatedTextBox ID="txtSubject" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
  <asp:DropDownList ID="lstTriggerTypes" runat="server" AutoPostBack="true" />
  <rx:SkinTextImageButton ID="SendNowImageButton" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
  <ev:ValidatedTextBox ID="txtTriggerSize" runat="server" CheckIsPositiveInt="true" />
  <asp:Label ID="lblTriggerUnits" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
  <ev:ValidatedTextBox ID="txtNextSendDate" runat="server" />
  <ev:GlobalizedLabel ID="GlobalizedLabel11" runat="server" />
  <asp:DropDownList ID="lstSendTypes" runat="server" />
  <ev:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
  <asp:CheckBox ID="chkStripNonTextAtts" runat="server" />
  <asp:CheckBox ID="chkUseHeader" runat="server" />
  <asp:CheckBox ID="chkUseSeparator" runat="server" />
  <asp:CheckBox ID="chkUseTrailer" runat="server" />
  <table><tr id="rowTriggerSize" runat="server"><td></td></tr></table>
  <asp:Label ID="lblInfoHeader" runat="server" />
  <ev:ValidatedTextBox ID="txtHeader" runat="server" />
  <asp:Label ID="lblInfoSeparator" runat="server" />
  <ev:ValidatedTextBox ID="txtSeparator" runat="server" />
  <asp:Label ID="lblInfoFooter" runat="server" />
  <ev:ValidatedTextBox ID="txtFooter" runat="server" />
  <ComponentArt:TabStrip ID="TabStrip1" runat="server" />
  <ComponentArt:MultiPage ID="MultiPage1" runat="server" />
  <table><tr id="rowNextSendDate" runat="server"><td></td></tr></table>
</asp:Content>
