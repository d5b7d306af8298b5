<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.Main.frmMySettings" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="uc" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuMySettings" runat="server">
    <wc:MenuItem ID="btnSave" runat="server" ResourceID="Save" />
  </wc:MenuBar>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="TabStrip" runat="server">
    <hc:HyperTabItem ID="tabUser" runat="server" ResourceID="User" />
    <hc:HyperTabItem ID="tabDisplay" runat="server" ResourceID="UserControls.UserSettings_DisplaySettings" />
    <hc:HyperTabItem ID="tabCompose" runat="server" ResourceID="Compose" />
    <hc:HyperTabItem ID="tabForward" runat="server" ResourceID="UserControls.UserSettings_Forwarding" />
    <hc:HyperTabItem ID="tabPlusAddress" runat="server" ResourceID="PlusAddressing" />
  </hc:HyperTabStrip>
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <uc:UserSettings ID="wucUserSettings" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
