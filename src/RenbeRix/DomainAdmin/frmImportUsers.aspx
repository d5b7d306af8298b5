<%@ Page Language="C#" AutoEventWireup="false" Inherits="RenbeRix.DomainAdmin.frmImportUsers" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="upMenu" runat="server"><ContentTemplate>
    <wc:MenuBar ID="menuImportUsers" runat="server">
      <wc:MenuItem ID="btnSearch" runat="server" />
      <wc:MenuItem ID="btnCreateUsers" runat="server" />
    </wc:MenuBar>
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="upMain" runat="server"><ContentTemplate>
    <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
    <hc:SettingsContainer ID="tblAdd" runat="server">
      <hc:MultiLineTextSetting ID="txtADLdapString" runat="server" />
      <hc:CheckBoxSetting ID="chkUseAdEmailAddress" runat="server" />
    </hc:SettingsContainer>
    <hc:HyperGrid ID="HyperGrid1" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
