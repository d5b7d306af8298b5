/*
 * Popup for picking a published file from the user's file store and passing a download link back
 * to the opening window. The folder being browsed is kept in session as a comma-separated trail
 * whose last entry is the current folder. hiddenField2 receives the chosen file id from a file
 * node's client command. When RefreshBtn posts back, hiddenField is read as a folder to enter or
 * as "goback", the trail is moved, and GenerateTree redraws the tree. OK turns the chosen file
 * into an encoded link, hands it to opener.UpdateLinks and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using ZallaLio.Config.FileStorage;
using ZallaLio.Config.GlobalSettings;
using RenbeRix.HelperClasses;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public class frmPopupLinkFileFromStorage : CustomPage
    {
        /// <summary>
        /// Key passed to CryptographyHelper.EncodeToBase64 when building download links.
        /// </summary>
        internal const string DownloadLinkKey = @"YOUR_LINK_ENCRYPTION_KEY";

        private FileStoreData _theStore;

        protected UpdatePanel PublishSettingsUpdatePanel;
        protected ButtonBarIcon CloseButton;
        protected ButtonBarIcon OkButton;
        protected ButtonBarIcon RefreshBtn;
        protected UpdatePanel GridUpdatePanel;
        protected System.Web.UI.WebControls.HiddenField hiddenField2;
        protected System.Web.UI.WebControls.HiddenField hiddenField;
        protected HyperTreeView tree;

        public string PassedID { get; set; }

        /// <summary>
        /// With FolderTrace "root folder,A,B" this is "B". With the default trail it is "root
        /// folder", the root marker that GenerateTree checks.
        /// </summary>
        public string CurrentFolder => FolderTrace.Split(',').Last();

        /// <summary>
        /// Comma-separated trail of folder ids held in session; it reads as "root folder" when the
        /// session holds nothing.
        /// </summary>
        public string FolderTrace
        {
            get { return (string)(HttpContext.Current.Session[@"__FileStorageCurrentFolder"] ?? @"root folder"); }
            set { HttpContext.Current.Session[@"__FileStorageCurrentFolder"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            this.PassedID = this.Request.QueryString[@"id"];

            this.OkButton.Click += OkButtonOnClick;
            base.OnInit(e);
            // The file store is loaded afresh on each request; GenerateTree reads the current
            // folder's contents from it.
            this._theStore = RemoteWrapper.GetFileStore(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);

            this.tree.Options.ClientExpanded = @"Expanded";

        }

        private void OkButtonOnClick(object sender, EventArgs eventArgs)
        {
            // At most one id is collected, from hiddenField2. An empty or non-Guid value ends the
            // handler without closing the popup.
            List<Guid> selectedFileIds = new List<Guid>();
            Guid selectedFileId;
            if (Guid.TryParse(this.hiddenField2.Value, out selectedFileId))
                selectedFileIds.Add(selectedFileId);

            if (selectedFileIds.Count == 0)
                return;

            // Only files in the current folder are matched, so the chosen id must belong to the
            // folder the trail points at now.
            var files = RemoteWrapper.GetStoredFilesInFolder(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, this.CurrentFolder).Where(sfd => selectedFileIds.Contains(sfd.ID)).ToList();

            var sb = new StringBuilder();
            sb.Append(@"var radElement = new Array();");
            var i = 0;

            foreach (var file in files)
            {
                // Unpublished files are skipped; if the chosen file is one, the array stays empty
                // but UpdateLinks is still called.
                if (file.Published)
                {
                    // The token is the id (32 hex digits, no dashes), the domain and the user name
                    // joined by |, then encoded with DownloadLinkKey.
                    var idTimestamp = String.Format(@"{0}|{1}|{2}", file.ID.ToString(@"n"), Global.CurrentUser.Domain, Global.CurrentUser.UserName);
                    var encodedLink = CryptographyHelper.EncodeToBase64(0, DownloadLinkKey, idTimestamp);

                    var globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                    // {1} is the storage URL override when enabled, otherwise the site root. {2}
                    // is the URL-encoded token, and {0} is the script-sanitized file name,
                    // appended after a |.
                    var link = String.Format(@"{1}Public/downloadfile.aspx?f={2}|{0}", XSSHelper.SanitizeForScript(file.FileName), globalSettings.FileStorageSettings.StorageUrl.urlOverrideEnabled ? globalSettings.FileStorageSettings.StorageUrl.urlOverride : WebPath.HttpAbsoluteRootPath, Server.UrlEncode(encodedLink));

                    sb.AppendFormat(@"radElement[{0}] = '{1}';", i++, link);
                }
            }

            // The format string has no placeholders, so the call text is appended unchanged.
            sb.AppendFormat(@"opener.UpdateLinks(radElement);", string.Empty);
            ScriptManager.RegisterStartupScript(this, GetType(), @"Closepopup", sb.ToString() + @"ClosePopup();", true);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.LinkFile;
            if (!IsPostBack)
            {
                this.FolderTrace = @"root folder";
            }
            else if (Request.Form[@"__EVENTTARGET"] == this.RefreshBtn.ClientID)
            {
                // Any navigation clears the file choice, since the chosen id belongs to the folder
                // being left.
                this.hiddenField2.Value = @"";
                if (this.hiddenField.Value == @"goback")
                {
                    // Drops the last segment: "root folder,A" becomes "root folder". With no
                    // comma, Math.Max turns this into Substring(0, 0), an empty string, which the
                    // check below resets to the root.
                    this.FolderTrace = this.FolderTrace.Substring(0, Math.Max(0, this.FolderTrace.LastIndexOf(','))); // Go back
                }
                else
                {
                    this.FolderTrace = this.FolderTrace + "," + this.hiddenField.Value;
                }

                if (string.IsNullOrEmpty(this.FolderTrace))
                {
                    this.FolderTrace = @"root folder";
                }

            }

            // Runs on every request, including postbacks not caused by RefreshBtn.
            GenerateTree();
        }

        public void GenerateTree()
        {
            var itemCount = 0;
            this.tree.Nodes.Clear();
            var currentView = this._theStore.GetFolder(this.CurrentFolder);
            // A "..." node with id goback is added only below the root. Its child, like each
            // folder's child, is a placeholder Loading node.
            if (this.CurrentFolder != @"root folder")
            {
                var goBackFolder = new HyperTreeViewNode { Text = @"...", ID = @"goback", ClientIDMode = ClientIDMode.Static };
                goBackFolder.Nodes.Add(new HyperTreeViewNode { Text = GlobalStrings.Loading });
                this.tree.Nodes.Add(goBackFolder);
            }

            // Folder nodes use the folder's path as their static client id.
            foreach (var folder in currentView.Subfolders)
            {
                var folderNode = new HyperTreeViewNode { Text = folder.Name, ID = folder.GetPath(), ClientIDMode = ClientIDMode.Static };
                folderNode.Nodes.Add(new HyperTreeViewNode { Text = GlobalStrings.Loading });
                this.tree.Nodes.Add(folderNode);
                itemCount++;
            }

            foreach (var file in currentView.Files)
            {
                if (file.Published)
                {
                    // Clicking a file node stores its id in hiddenField2 and returns false to stop
                    // the node's default action.
                    this.tree.Nodes.Add(new HyperTreeViewNode { Text = file.FileName, ID = file.ID.ToString(), ClientIDMode = ClientIDMode.Static, ClientSideCommand = String.Format(@"$('#{0}').val('{1}'); return false;", this.hiddenField2.ClientID, file.ID) });
                    itemCount++;
                }
            }

            // itemCount counts subfolders and published files but not the go-back node, so an
            // empty subfolder also shows the warning.
            if (itemCount == 0)
            {
                this.ResultFailure = GlobalStrings.FileStorageWarning;
            }
        }
    }
}
