/*
 * Lets a user browse a linked Google Drive account folder by folder, pick a file, and pass a
 * download link and the file's name to the opening window through a ReportFile startup script. The
 * first load checks impersonation and IsAuthed, then keeps the access token in session. Postbacks
 * copy that token into the provider, which is created again on each request. The open folder is a
 * comma-joined session trail starting at "root", changed by RefreshBtn postbacks that carry a
 * folder ID or "goback" in hiddenField. Picking a file stores only its ID in hiddenField2;
 * OkButton_Click sets permissions on it, then asks the provider for the link and the name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using RenbeRix.HelperClasses;
using System.Web.Script.Serialization;
using ZallaLio.Common.Config.ConnectedServices;
using RenbeRix.HelperClasses.GoogleDrive;
using EvbeDex.HyperControls;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public partial class frmPopupGoogleDrive : CustomPage
    {
        /// <summary>
        /// Account ID from the "id" query string; it is passed to IsAuthed, ListFiles and
        /// GetFileDownloadLink.
        /// </summary>
        public string PassedID { get; set; }

        public string CurrentFolder
        {
            get
            {
                // "root,A,B" gives "B", and "root" alone gives "root", which ListFiles receives as
                // the top folder.
                return FolderTrace.Split(',').Last();
            }
        }

        /// <summary>
        /// Session-backed trail of folder IDs. It reads as "root" when nothing is stored.
        /// </summary>
        public string FolderTrace
        {
            get
            {
                return HttpContext.Current.Session["__DriveCurrentFolder"] as string ?? "root";
            }
            set
            {
                HttpContext.Current.Session["__DriveCurrentFolder"] = value;
            }
        }

        /// <summary>
        /// Token kept in session between the first load and later postbacks; it reads as an empty
        /// string when absent.
        /// </summary>
        public string AccessToken
        {
            get
            {
                return HttpContext.Current.Session["__DriveAccessToken"] as string ?? "";
            }
            set
            {
                HttpContext.Current.Session["__DriveAccessToken"] = value;
            }
        }

        GoogleDriveProvider _provider = new GoogleDriveProvider();

        protected override void OnInit(EventArgs e)
        {
            PassedID = Request.QueryString["id"];
            
            OkButton.Click += OkButton_Click;

            TopTitle = PageTitle = GlobalStrings.Attach;

            tree.Options.ClientExpanded = "Expanded";
            base.OnInit(e);
        }

        /// <summary>
        /// Runs after Page_Load has restored the token. Only the file ID is posted; the name comes
        /// back from GetFileDownloadLink through its out parameter.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            string fileID = hiddenField2.Value;
            if (String.IsNullOrEmpty(fileID))
            {
                ResultFailure = GlobalStrings.NoItemSelected;
                return;
            }

            // Permissions are set before the link is fetched. If that fails, nothing is sent to
            // the opener.
            if (!_provider.SetFilePermissions(fileID))
            {
                ResultFailure = GlobalStrings.GeneralGoogleError;
                return;
            }

            //no error handling here, nothing would have really gone wrong
            string fileName;
            // The account ID and the open folder are passed along with the file ID.
            string url = _provider.GetFileDownloadLink(PassedID, CurrentFolder, fileID, out fileName);
            fileName = XSSHelper.SanitizeForScript(fileName);
            
            ScriptManager.RegisterStartupScript(this, GetType(), "InsertDrive", string.Format("ReportFile('{0}','{1}')", url, fileName), true);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            googleWarn.Visible = false;
            if (!IsPostBack)
            {
                // Each fresh open resets the trail to "root", whatever an earlier visit left in
                // session.
                FolderTrace = "root";
                if (Global.IsImpersonating)
                {
                    ResultFailure = GlobalStrings.NoImpersonateAccess;
                    OkButton.Visible = false;
                    return;
                }

                // When authorization fails, the page stops before listing and shows googleWarn
                // instead of OK.
                if (_provider.IsAuthed(PassedID))
                {
                    AccessToken = _provider.AccessToken;
                }
                else
                {
                    OkButton.Visible = false;
                    googleWarn.Visible = true;
                    return;
                }
            }
            else 
            {
                // Restores the saved token into this request's new provider before any Drive call.
                _provider.AccessToken = AccessToken;
                if (Request.Form["__EVENTTARGET"] == RefreshBtn.ClientID)
                {
                    // Clears the selected file, since it belongs to the folder being left.
                    hiddenField2.Value = "";

                    if (hiddenField.Value == "goback")
                    {
                        // Cuts at the last comma, so "root,A,B" becomes "root,A". "root" has no
                        // comma: Math.Max turns -1 into 0, the result is an empty string, and the
                        // check below resets it to "root".
                        FolderTrace = FolderTrace.Substring(0, Math.Max(0, FolderTrace.LastIndexOf(',')));
                    }
                    else
                    {
                        FolderTrace += "," + hiddenField.Value;
                    }

                    //just in case :(
                    if (string.IsNullOrEmpty(FolderTrace))
                    {
                        FolderTrace = "root";
                    }
                }
            }   

            // Rebuilds the tree on every load that gets this far, including OK postbacks.
            GenerateTree();
        }

        public void GenerateTree()
        {
            tree.Nodes.Clear();
            // A null result from ListFiles counts as failure; it hides OK and leaves the tree
            // empty.
            DriveFile[] files = _provider.ListFiles(PassedID, CurrentFolder);
            if (files == null)
            {
                ResultFailure = GlobalStrings.GeneralGoogleError;
                OkButton.Visible = false;
                return;
            }

            // Below the root, a "..." node with the static ID "goback" is added first, with a
            // Loading child so it renders as expandable.
            if (CurrentFolder != "root")
            {
                HyperTreeViewNode goBack = new HyperTreeViewNode()
                {
                    Text = "...",
                    ID = "goback",
                    ClientIDMode = System.Web.UI.ClientIDMode.Static
                };
                goBack.Nodes.Add(new HyperTreeViewNode() { Text = GlobalStrings.Loading });

                tree.Nodes.Add(goBack);
            }

            foreach (DriveFile f in files)
            {
                HyperTreeViewNode node = new HyperTreeViewNode()
                {
                    Text = f.title,
                    ID = f.id,
                    ClientIDMode = System.Web.UI.ClientIDMode.Static
                };

                // Folders get a Loading child so they render as expandable. Files get a client
                // command that writes their ID into hiddenField2 and cancels the normal click.
                if (f.IsFolder)
                {
                    node.Nodes.Add(new HyperTreeViewNode() { Text = GlobalStrings.Loading });
                }
                else
                {
                    node.ClientSideCommand = string.Format("$('#{0}').val('{1}'); return false;", hiddenField2.ClientID, node.ID);
                }

                tree.Nodes.Add(node);
            }
        }

    }
}
