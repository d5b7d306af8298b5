<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmSignature" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="Cancel" ClientSideScriptOnClick="ClosePopup();" />
  <ev:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="Save" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <hc:SettingsContainer ID="SettingsContainer1" runat="server">
        <hc:TextSetting ID="txtName" runat="server" LabelResourceID="@Name" />
      </hc:SettingsContainer>
      <ev:HtmlEditor ID="ckeditor" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
</asp:Content>
