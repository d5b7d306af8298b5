<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMyInfo" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuAccountProfile" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <uc:ContactInfo ID="wucContactInfo" runat="server" />
  <hc:HyperTabStrip ID="TabStrip" runat="server">
    <hc:HyperTabItem ID="Tab1" runat="server" ResourceID="Personal" />
    <hc:HyperTabItem ID="Tab2" runat="server" ResourceID="Home" />
    <hc:HyperTabItem ID="Tab3" runat="server" ResourceID="Work" />
    <hc:HyperTabItem ID="Tab5" runat="server" ResourceID="Other" />
    <hc:HyperTabItem ID="Tab4" runat="server" ResourceID="Categories" />
  </hc:HyperTabStrip>
</asp:Content>
