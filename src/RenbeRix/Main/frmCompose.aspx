<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="RenbeRix.Main.frmCompose" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<%@ Register TagPrefix="cc" TagName="DeleteConfirmation" Src="~/Common/Controls/DeleteConfirmation.ascx" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <wc:MenuBar ID="menuCompose" runat="server">
    <wc:MenuItem ID="btnSend2" runat="server" ResourceID="@Send" />
    <wc:MenuItem ID="btnSaveDraft" runat="server" ResourceID="@SaveDraft" />
    <wc:MenuItem ID="btnAttachFile2" runat="server" ResourceID="@Attach" />
    <wc:MenuItem ID="btnLinkFromStorage2" runat="server" ResourceID="@LinkFromStorage" />
    <wc:MenuItem ID="btnGoogleDrach" runat="server" ResourceID="@GoogleDrive" />
    <wc:MenuItem ID="menuFlags2" runat="server" ResourceID="@Options">
      <wc:MenuItem ID="menuPriority2" runat="server" ResourceID="@Priority">
        <wc:MenuItem ID="menuPriorityHigh2" runat="server" ResourceID="@High" Checkable="true" Checkgroup="priority" />
        <wc:MenuItem ID="menuPriorityNormal2" runat="server" ResourceID="@Normal" Checkable="true" Checkgroup="priority" />
        <wc:MenuItem ID="menuPriorityLow2" runat="server" ResourceID="@Low" Checkable="true" Checkgroup="priority" />
      </wc:MenuItem>
      <wc:MenuItem ID="menuReadReceipt2" runat="server" ResourceID="@RequestReadReceipt" Checkable="true" />
      <wc:MenuItem ID="menuFollowUp2" runat="server" ResourceID="@MarkForFollowUp" Checkable="true" />
    </wc:MenuItem>
    <wc:MenuItem ID="btnCancel2" runat="server" ResourceID="@Cancel" Mode="ClientSide" ClientSideCommand="window.close();" />
  </wc:MenuBar>
  <ev:ButtonBarIcon ID="btnSend" runat="server" ResourceIDGlobal="@Send" />
  <ev:ButtonBarIcon ID="btnSaveAsDraft" runat="server" ResourceIDGlobal="@SaveDraft" />
  <ev:ButtonBarIcon ID="btnSaveAsDraftWithClose" runat="server" ResourceIDGlobal="@SaveDraft" />
  <ev:ButtonBarIcon ID="btnAttachFiles" runat="server" ResourceIDGlobal="@Attach" />
  <ev:ButtonBarIcon ID="btnLinkFromStorage" runat="server" ResourceIDGlobal="@LinkFromStorage" />
  <hc:HyperMenu ID="menuActions" runat="server">
    <Items>
      <hc:HyperMenuItem ID="menuFlags" ResourceID="@Options" />
      <hc:HyperMenuItem ID="menuPriority" ResourceID="@Priority" />
      <hc:HyperMenuItem ID="menuPriorityHigh" ResourceID="@High" Checkable="true" Checkgroup="priority" />
      <hc:HyperMenuItem ID="menuPriorityNormal" ResourceID="@Normal" Checkable="true" Checkgroup="priority" />
      <hc:HyperMenuItem ID="menuPriorityLow" ResourceID="@Low" Checkable="true" Checkgroup="priority" />
      <hc:HyperMenuItem ID="menuReadReceipt" ResourceID="@RequestReadReceipt" Checkable="true" />
      <hc:HyperMenuItem ID="menuFollowUp" ResourceID="@MarkForFollowUp" Checkable="true" />
    </Items>
  </hc:HyperMenu>
  <ev:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <cc:DeleteConfirmation ID="AP1" runat="server" />
  <hc:HyperMultiPage ID="HMP" runat="server">
    <hc:HyperPageView ID="pvCompose" runat="server">
      <table runat="server">
        <tr id="FromField" runat="server">
          <td><ev:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@From" /></td>
          <td>
            <asp:UpdatePanel ID="FromListUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate><asp:DropDownList ID="ddFromList" runat="server" AutoPostBack="true" /></ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="SignatureListUpdatePAnel" runat="server" UpdateMode="Conditional"><ContentTemplate><asp:DropDownList ID="ddSignatureList" runat="server" AutoPostBack="true" /></ContentTemplate></asp:UpdatePanel>
          </td>
        </tr>
        <tr id="NormalToField" runat="server">
          <td><ev:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@To" /></td>
          <td><hc:HyperComplete ID="txtTo" runat="server" /></td>
        </tr>
        <tr id="CcBccFields" runat="server">
          <td><ev:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@CC" /></td>
          <td><hc:HyperComplete ID="txtCC" runat="server" /></td>
          <td><ev:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@BCC" /></td>
          <td><hc:HyperComplete ID="txtBCC" runat="server" /></td>
        </tr>
        <tr>
          <td><ev:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Subject" /></td>
          <td><asp:TextBox ID="txtSubject" runat="server" /><asp:HiddenField ID="showWarning" runat="server" /></td>
        </tr>
      </table>
      <ev:HtmlEditor ID="ckeditor" runat="server" />
      <div id="AttachmentsAreaPanel" runat="server">
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional">
          <ContentTemplate>
            <ev:GlobalizedLabel ID="GlobalizedLabel7" runat="server" ResourceIDGlobal="@Attachments" />
            <ev:GlobalizedLabel ID="GlobalizedLabel6" runat="server" />
            <asp:Literal ID="ExistingAttachments" runat="server" />
            <asp:LinkButton ID="lnkSaveDraft" runat="server" />
            <asp:LinkButton ID="lnkAttachmentError" runat="server" />
            <asp:LinkButton ID="lnkDeleteAttachment" runat="server" />
            <asp:HiddenField ID="HiddenDeleteCode" runat="server" />
          </ContentTemplate>
        </asp:UpdatePanel>
      </div>
      <iframe id="keepaliveIFrame" runat="server" src="frmComposeKeepAlive.aspx"></iframe>
      <asp:HiddenField ID="HiddenGuid" runat="server" />
    </hc:HyperPageView>
  </hc:HyperMultiPage>
  <ev:ButtonBarIcon ID="CancelButton" runat="server" Visible="false" />
  <ev:ButtonBarIcon ID="SaveButton" runat="server" Visible="false" />
  <asp:Literal ID="HeaderText" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
  <ev:JavascriptIncludeControl ID="CommonScripts2" runat="server" />
  <ev:JavascriptIncludeControl ID="CommonScripts3" runat="server" />
</asp:Content>
