<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenbeRix.DomainAdmin.frmListTemplates" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="NewTemplateIcon" runat="server" />
  <asp:UpdatePanel ID="TemplateButtonPanel" runat="server"><ContentTemplate>
    <ev:ButtonBarEditIcon ID="EditTemplateIcon" runat="server" />
    <ev:ButtonBarDeleteIcon ID="DeleteTemplateIcon" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperPager ID="TemplatePager" runat="server" />
  <asp:UpdatePanel ID="GridPanel" runat="server"><ContentTemplate>
    <asp:LinkButton ID="RefreshGridButton" runat="server" />
    <hc:HyperGrid ID="TemplatesGrid" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
