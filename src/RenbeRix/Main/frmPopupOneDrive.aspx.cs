/*
 * Lets a user browse a linked OneDrive account folder by folder, pick a file, and return a shared
 * link and its name to the opener through a ReportFile startup script. On the first load the page
 * checks impersonation and IsAuthed, then saves the access token in session. Each postback copies
 * the token into a newly created provider. Folder navigation keeps a comma-joined session trail
 * rooted at "root", changed by RefreshBtn postbacks carrying a folder ID or "goback". A chosen
 * file's ID sits in hiddenField2 until OK shares it and looks up its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using ZallaLio.Common.Config.ConnectedServices;
using RenbeRix.HelperClasses.Onedrive.Data;
using EvbeDex.HyperControls;
using ZallaLio.Common;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.OnedriveAccess;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public partial class frmPopupOneDrive : CustomPage
    {
        /// <summary>
        /// Account ID from the "id" query string, used by IsAuthed and ListFiles.
        /// </summary>
        public string PassedID { get; set; }

        public string CurrentFolder
        {
            get
            {
                // Last trail segment, for example "B" in "root,A,B", or "root" at the top.
                return FolderTrace.Split(',').Last();
            }
        }

        /// <summary>
        /// Comma-joined folder trail in session. It reads as "root" when unset.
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
        /// Session copy of the token, so postbacks skip authorization. It reads as an empty string
        /// when unset.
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

        OnedriveProvider _provider = new OnedriveProvider();

        protected override void OnInit(EventArgs e)
        {
            PassedID = Request.QueryString["id"];
            OkButton.Click += OkButton_Click;

            TopTitle = PageTitle = GlobalStrings.Attach;

            tree.Options.ClientExpanded = "Expanded";
            base.OnInit(e);
        }

        /// <summary>
        /// Runs after Page_Load, so _provider already carries the restored token.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            string fileID = hiddenField2.Value;
            if (String.IsNullOrEmpty(fileID))
            {
                ResultFailure = RenbeRix.HelperClasses.GlobalStrings.NoItemSelected;
                return;
            }

            // Sharing must succeed before anything is reported; a null or empty URL stops here
            // with an error.
            string url = _provider.ShareFile(fileID);            
            if (url.IsNullOrEmpty())
            {
                ResultFailure = GlobalStrings.GeneralDropboxError;
                return;
            }
              
            // The name is looked up by ID because only the ID is posted. If the lookup is empty,
            // the fixed label "File From OneDrive" is used.
            string fileName = _provider.GetFileNameFromID(fileID);
            if (fileName.IsNullOrEmpty())
            {
                fileName = "File From OneDrive";
            }
            
            // Sanitized because the name goes inside a single-quoted script argument.
            fileName = XSSHelper.SanitizeForScript(fileName);

            ScriptManager.RegisterStartupScript(this, GetType(), "InsertDrive", string.Format("ReportFile('{0}','{1}')", url, fileName), true);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            onedriveWarn.Visible = false;
            if (!IsPostBack)
            {
                // A fresh open always starts at "root".
                FolderTrace = "root";
                if (Global.IsImpersonating)
                {
                    ResultFailure = GlobalStrings.NoImpersonateAccess;
                    OkButton.Visible = false;
                    return;
                }

                // Without authorization the page shows onedriveWarn, hides OK and never lists
                // files.
                if (_provider.IsAuthed(PassedID))
                {
                    AccessToken = _provider.AccessToken;
                }
                else
                {
                    OkButton.Visible = false;
                    onedriveWarn.Visible = true;
                    return;
                }
            }
            else
            {
                // The provider is new on each request, so the saved token is copied into it before
                // any call.
                _provider.AccessToken = AccessToken;
                // Only RefreshBtn postbacks move between folders; OK postbacks keep the trail.
                if (Request.Form["__EVENTTARGET"] == RefreshBtn.ClientID)
                {
                    hiddenField2.Value = "";
                    
                    if (hiddenField.Value == "goback")
                    {
                        // Drops the last segment, so "root,A" becomes "root". For "root" the cut
                        // yields an empty string, which the check below resets to "root".
                        FolderTrace = FolderTrace.Substring(0, Math.Max(0, FolderTrace.LastIndexOf(',')));
                    }
                    else 
                    {
                        // hiddenField holds the ID of the folder being entered, which is appended
                        // as a new segment.
                        FolderTrace += "," + hiddenField.Value;
                    }

                    //just in case :(
                    if (string.IsNullOrEmpty(FolderTrace))
                    {
                        FolderTrace = "root";
                    }                   
                }
            }

            // The tree is rebuilt from OneDrive on every load that reaches here.
            GenerateTree();
        }

        public void GenerateTree()
        {
            tree.Nodes.Clear();
            // A null result means listing failed; the page then hides OK and shows no nodes.
            List<Value> files = _provider.ListFiles(PassedID,CurrentFolder);

            if (files == null)
            {
                ResultFailure = GlobalStrings.GeneralGoogleError;
                OkButton.Visible = false;
                return;
            }

            // Below the root, a "..." node with the static ID "goback" leads back up and has a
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

            foreach (var f in files)
            {
                HyperTreeViewNode node = new HyperTreeViewNode()
                {
                    Text = f.name,
                    ID = f.id,
                    ClientIDMode = System.Web.UI.ClientIDMode.Static
                };
                // An item with a non-null folder is treated as a folder and gets a Loading
                // placeholder. Any other item is a file whose click writes its ID into
                // hiddenField2 and returns false.
                if (f.folder != null)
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
