<%@ Page Language="C#" Inherits="RenbeRix.Main.frmStoredFiles" MasterPageFile="~/MasterPages/Default/Inner.master" %>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <asp:UpdatePanel ID="ButtonUpdatePanel" runat="server">
    <ContentTemplate>
      <wc:MenuBar ID="menuFilesView" runat="server">
        <wc:MenuItem ID="PublishButton" runat="server" ResourceID="@Publish" Mode="ClientSide" ClientSideCommand="PublishFile(); return false;" />
        <wc:MenuItem ID="DeleteButton" runat="server" ResourceID="@Delete" HyperGridID="FilesGrid" />
        <wc:MenuItem ID="UploadButton" runat="server" ResourceID="@Upload" Mode="ClientSide" ClientSideCommand="UploadFiles(); return false;" />
        <wc:MenuItem ID="DownloadButton" runat="server" ResourceID="@Download" />
      </wc:MenuBar>
    </ContentTemplate>
  </asp:UpdatePanel>
  <wc:MenuContext ID="contextFiles" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <asp:HiddenField ID="uploadValidationToken" runat="server" />
  <asp:HiddenField ID="pathField" runat="server" />
  <asp:HiddenField ID="userField" runat="server" />
  <asp:HiddenField ID="domainField" runat="server" />
  <asp:UpdatePanel ID="GridUpdatePanel" runat="server">
    <ContentTemplate>
      <hc:HyperGrid ID="FilesGrid" runat="server" />
      <asp:LinkButton ID="UpdateGridButton" runat="server" />
      <asp:LinkButton ID="lnkRefresh" runat="server" />
    </ContentTemplate>
  </asp:UpdatePanel>
  <div id="AttachmentsAreaPanel" runat="server">
    <ev:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="Upload" />
    <ev:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDGlobal="Filename" />
    <ev:GlobalizedLabel ID="GlobalizedLabel7" runat="server" ResourceIDGlobal="Size" />
    <asp:Literal ID="ExistingAttachments" runat="server" />
  </div>
  <asp:UpdatePanel ID="UploaderPanel" runat="server">
    <ContentTemplate>
      <ev:ScriptBlock ID="uploaderBlock" runat="server">
        var uploader = { <%= MaxFileSize %> url: 'UploadHandler.ashx?<%= GetPostParameters() %>' };
        function UploadFiles() {
          var input = document.createElement('input');
          input.type = 'file';
          input.multiple = true;
          input.onchange = function () {
            var left = input.files.length;
            var done = function () { if (--left == 0) __doPostBack('<%= UpdateGridButton.UniqueID %>', ''); };
            Array.prototype.forEach.call(input.files, function (file) {
              if (uploader.max_file_size && file.size > uploader.max_file_size) { alert(file.name); done(); return; }
              var form = new FormData(), request = new XMLHttpRequest();
              form.append('name', file.name);
              form.append('file', file);
              request.open('POST', uploader.url);
              request.onloadend = function () { if (request.status != 200) alert(request.responseText); done(); };
              request.send(form);
            });
          };
          input.click();
        }
        function PublishFile() {
          var checkedRow = document.querySelector('#<%= FilesGrid.ClientID %> input[type=checkbox]:checked');
          if (!checkedRow) { alert('<%= EditErrorTextNoSel %>'); return; }
          location.href = 'frmStoredFile.aspx?path=' + encodeURIComponent(document.getElementById('<%= pathField.ClientID %>').value) + '&ID=' + checkedRow.value;
        }
      </ev:ScriptBlock>
    </ContentTemplate>
  </asp:UpdatePanel>
  <ev:JavascriptIncludeControl ID="CommonScripts2" runat="server" />
</asp:Content>
