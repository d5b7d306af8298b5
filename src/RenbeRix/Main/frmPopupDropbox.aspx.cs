/*
 * Lets a signed-in user browse a linked Dropbox account one folder at a time, pick a file, and
 * send its shared link and name back to the opening window through a ReportFile startup script.
 * The first request checks impersonation and authorization, then stores the provider's access
 * token in session. Later postbacks copy that token into a new provider, because _provider is
 * created again on every request. The open folder is kept in session as a comma-joined trail of
 * IDs, which changes when RefreshBtn posts back with a target in hiddenField. GenerateTree redraws
 * the current folder on every load, and file nodes write their ID and name into the hidden fields
 * that OkButton_Click reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls.Configuration;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.XSS;
using EvbeDex.HyperControls;
using ZallaLio.Common;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Common.Config;
using EvbeDex.Web.Controls;
using Newtonsoft.Json;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.DropboxAccess;
using RenbeRix.HelperClasses.DropboxAccess.Models;
using ZallaLio.Common.Config.ConnectedServices;

namespace RenbeRix.Main
{
    public partial class frmPopupDropbox : CustomPage
    {
        /// <summary>
        /// Account ID taken from the "id" query string; IsAuthed uses it to find the connection.
        /// </summary>
        public string PassedID { get; set; }

        /// <summary>
        /// Last segment of the trail. For "dropbox,A,B" this is "B"; at the top it is the "dropbox"
        /// sentinel itself, which is passed to ListFiles unchanged.
        /// </summary>
        public string CurrentFolder
        {
            get
            {
                return FolderTrace.Split(',').Last();
            }
        }

        /// <summary>
        /// Comma-joined trail from the "dropbox" root down to the open folder, kept in session so
        /// it survives postbacks. It reads as "dropbox" when nothing is stored.
        /// </summary>
        public string FolderTrace
        {
            get
            {
                return HttpContext.Current.Session["__DropboxCurrentFolder"] as string ?? "dropbox";
            }
            set
            {
                HttpContext.Current.Session["__DropboxCurrentFolder"] = value;
            }
        }

        /// <summary>
        /// Token saved on the first load so postbacks can reuse it without authorizing again. It
        /// reads as an empty string when absent.
        /// </summary>
        public string AccessToken
        {
            get
            {
                return HttpContext.Current.Session["__DropboxAccessToken"] as string ?? "";
            }
            set
            {
                HttpContext.Current.Session["__DropboxAccessToken"] = value;
            }
        }

        DropboxProvider _provider = new DropboxProvider();

        protected override void OnInit(EventArgs e)
        {
            PassedID = Request.QueryString["id"];

            OkButton.Click += OkButton_Click;

            TopTitle = PageTitle = GlobalStrings.Attach;

            tree.Options.ClientExpanded = "Expanded";
            base.OnInit(e);
        }

        /// <summary>
        /// ASP.NET raises this after Page_Load on the same postback, so _provider already holds the
        /// session token here. hiddenField2 and hiddenField3 carry the ID and name that a file
        /// node's client command wrote.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            string fileID = hiddenField2.Value;
            string fileName = hiddenField3.Value;

            if (String.IsNullOrEmpty(fileID))
            {
                ResultFailure = GlobalStrings.NoItemSelected;
                return;
            }

            // An existing shared link is reused. Only an exact empty string leads to creating one,
            // and a null or empty result from either call ends in the error message below.
            string url = _provider.GetSharedLink(fileID);
            if (url == string.Empty)
            {
                url = _provider.CreateSharedLink(fileID);                
            }

            if (url.IsNullOrEmpty())
            {
                ResultFailure = GlobalStrings.GeneralDropboxError;
                return;
            }

            // The name is sanitized before it is placed inside the single-quoted ReportFile
            // argument.
            fileName = XSSHelper.SanitizeForScript(fileName);

            ScriptManager.RegisterStartupScript(this, GetType(), "InsertDrive", string.Format("ReportFile('{0}','{1}')", url, fileName), true);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The warning is hidden by default on each load; only the unauthorized branch shows
            // it.
            dropboxWarn.Visible = false;
            if (!IsPostBack)
            {
                // A fresh open always starts at the top and discards any trail left in session by
                // an earlier visit.
                FolderTrace = "dropbox";
                if (Global.IsImpersonating)
                {
                    ResultFailure = GlobalStrings.NoImpersonateAccess;
                    OkButton.Visible = false;
                    return;
                }

                // When IsAuthed fails, the page returns before GenerateTree, so neither the tree
                // nor the OK button appears.
                if (_provider.IsAuthed(PassedID))
                {
                    AccessToken = _provider.AccessToken;
                }
                else
                {
                    OkButton.Visible = false;
                    dropboxWarn.Visible = true;
                    return;
                }
            }
            else
            {
                // _provider is new on every request, so the token saved on the first load is
                // copied back before any listing or link call.
                _provider.AccessToken = AccessToken;
                // Only a postback raised by RefreshBtn changes folders; other postbacks, such as
                // OK, keep the current trail.
                if (Request.Form["__EVENTTARGET"] == RefreshBtn.ClientID)
                {
                    // The selection is cleared because the chosen file may not exist in the folder
                    // about to be shown.
                    hiddenField2.Value = "";
                    hiddenField3.Value = "";

                    if (hiddenField.Value == "goback")
                    {
                        // "goback" drops the last segment, so "dropbox,A,B" becomes "dropbox,A".
                        // With no comma the trail stays "dropbox", so the root cannot be left
                        // upward.
                        int lastComma = FolderTrace.LastIndexOf(',');
                        FolderTrace = lastComma >= 0 ? FolderTrace.Substring(0, lastComma) : "dropbox";
                    }
                    else
                    {
                        // Otherwise hiddenField carries the ID of the folder to enter; for
                        // example, "dropbox,A" plus "B" gives "dropbox,A,B".
                        FolderTrace += "," + hiddenField.Value;
                    }

                    //just in case :(
                    if (string.IsNullOrEmpty(FolderTrace))
                    {
                        FolderTrace = "dropbox";
                    }
                }
            }

            // Runs on every load that reaches this point, OK postbacks included, so the tree is
            // rebuilt from the provider each time.
            GenerateTree();
        }

        /// <summary>
        /// Lists CurrentFolder and rebuilds every node. A null list counts as failure: it leaves
        /// the tree empty and hides OK.
        /// </summary>
        public void GenerateTree()
        {
            tree.Nodes.Clear();
            List<MetaData> files = _provider.ListFiles(CurrentFolder);
            if (files == null)
            {
                ResultFailure = GlobalStrings.GeneralGoogleError;
                OkButton.Visible = false;
                return;
            }

            // Below the root, the first node is "..." with the static ID "goback". Its Loading
            // child makes it render as expandable, like a folder.
            if (CurrentFolder != "dropbox")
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

            // Items are told apart by runtime type; anything that is neither FileMetadata nor
            // FolderMetadata is left out.
            foreach (var f in files)
            {
                FileMetadata file = f as FileMetadata;
                FolderMetadata folder = f as FolderMetadata;

                if (file != null)
                {
                    HyperTreeViewNode node = new HyperTreeViewNode()
                    {
                        Text = f.name,
                        ID = file.id,
                        ClientIDMode = System.Web.UI.ClientIDMode.Static
                    };

                    // Clicking a file only fills hiddenField2 and hiddenField3 in the browser and
                    // returns false; the choice reaches the server when OK is pressed.
                    node.ClientSideCommand = "$('#" + hiddenField2.ClientID + "').val('" + EncodeForScriptString(node.ID) + "'); $('#" + hiddenField3.ClientID + "').val('" + EncodeForScriptString(node.Text) + "'); return false;";

                    tree.Nodes.Add(node);
                }
                else if (folder != null)
                {
                    HyperTreeViewNode node = new HyperTreeViewNode()
                    {
                        Text = f.name,
                        ID = folder.id,
                        ClientIDMode = System.Web.UI.ClientIDMode.Static
                    };

                    // Placeholder child so the folder renders as expandable. It is not filled
                    // here; this page changes folder only through the RefreshBtn postback.
                    node.Nodes.Add(new HyperTreeViewNode() { Text = GlobalStrings.Loading });

                    tree.Nodes.Add(node);
                }
            }
        }

        private static string EncodeForScriptString(string value)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c) || c == ' ')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }
    }
}
