<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmContact" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuContact" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
    <wc:MenuItem ID="btnDownload" runat="server" ResourceID="Download" />
    <wc:MenuItem ID="btnCategories" runat="server" ResourceID="ManageCategories" Mode="ClientSide" ClientSideCommand="SpawnHyperWindow('frmPopupContactCategories.aspx', 450, 400, function () { document.forms[0].submit(); }); return false;" />
    <wc:MenuItem ID="btnDelete" runat="server" ResourceID="Delete" />
  </wc:MenuBar>
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" Visible="false" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnSavePopup" runat="server" ResourceIDGlobal="Save" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server">
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Personal" />
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Home" />
    <hc:HyperTabItem ID="Tab3" runat="server" ResourceID="Work" />
    <hc:HyperTabItem ID="Tab5" runat="server" ResourceID="Other" />
    <hc:HyperTabItem ID="Tab4" runat="server" ResourceID="Categories" />
  </hc:HyperTabStrip>
  <uc:ContactInfo ID="wucContactInfo" runat="server" />
</asp:Content>
