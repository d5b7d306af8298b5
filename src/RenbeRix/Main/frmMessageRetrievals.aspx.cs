/*
 * Lists the current user's POP and IMAP retrieval accounts in one grid, filtered by a search
 * string kept in session. From that grid the user can add, edit or delete accounts, or start
 * retrieval for the checked rows. OnInit wires the search bar and the menu items to their
 * handlers. Page_Load attaches the context menu on every request but builds the grid only on first
 * load, after restoring the saved search text. Each handler that changes data or the filter ends
 * by calling GenerateGrid, which reads both account lists afresh and rebinds. Checked rows carry
 * account guids, and delete and retrieve resolve each guid by trying the POP list before the IMAP
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config.MailRetrieval;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using SmartAssembly.Attributes;

namespace RenbeRix.Main
{
    public class frmMessageRetrievals : CustomPage
    {
        protected MenuBar menuRetrieval;
        protected MenuItem btnNew;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnRetrieve;
        protected MenuContext contextRetrieval;
        protected RenbeRix.UserControls.SearchBar SearchBar;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        public bool IsEnableIMAP => Global.CurrentUser.EnableImapRetrieval;

        public bool IsEnablePOP => Global.CurrentUser.EnablePopRetrieval;

        /// <summary>
        /// Search filter kept in session across requests to this page. When nothing is stored, the
        /// getter stores and returns an empty string, so callers never receive null.
        /// </summary>
        public string SearchString
        {
            get
            {
                var searchString = Session[@"frmMessageRetrievals_SearchString"];
                if (searchString != null)
                {
                    return searchString.ToString();
                }

                Session[@"frmMessageRetrievals_SearchString"] = string.Empty;
                return string.Empty;
            }
            set
            {
                Session[@"frmMessageRetrievals_SearchString"] = value;
            }
        }
        /// <summary>
        /// Handlers are attached during Init, so they are in place before the postback events that
        /// run after Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;
            btnNew.Click += btnNew_Click;
            btnEdit.Click += btnEdit_Click;
            btnDelete.Click += btnDelete_Click;
            btnRetrieve.Click += btnRetrieve_Click;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageRetrieval;

            // This runs on postbacks too, so the context menu is attached to the grid on every
            // request, not only when the grid is rebuilt.
            contextRetrieval.CreateContext(HyperGrid1, btnEdit, btnDelete, btnRetrieve);
            // On postbacks the grid is not rebuilt here; the event handlers call GenerateGrid
            // themselves after acting.
            if (!IsPostBack)
            {
                if (!String.IsNullOrEmpty(this.SearchString))
                {
                    this.SearchBar.TextBox.Text = this.SearchString;
                }

                GenerateGrid();
            }
        }

        /// <summary>
        /// Flat row shape bound to HyperGrid1; its property names must match the column field names
        /// given in GenerateGrid.
        /// </summary>
        [Serializable]
        [DoNotObfuscateType]
        private class GridItem
        {
            public string guid { get; set; }

            public string serverName { get; set; }

            public string userName { get; set; }

            public string folder { get; set; }

            public string type { get; set; }
        }

        /// <summary>
        /// Rebuilds the grid from scratch. POP rows come first, then IMAP rows, and the secondary
        /// title is set to the combined count.
        /// </summary>
        private void GenerateGrid()
        {
            List<GridItem> items = new List<GridItem>();
            // A POP account is shown only when UserDisplayed is set and its server address
            // contains the search text. Its folder always goes through
            // FolderNameTranslater.UnTranslate.
            items.AddRange(RemoteWrapper.GetUsersPopAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(popAccountItem => popAccountItem.UserDisplayed && popAccountItem.ServerAddress.ContainsInvariant(this.SearchString)).Select(popAccountItem => new GridItem { guid = popAccountItem.Guid, serverName =  popAccountItem.ServerAddress, userName = popAccountItem.Username, folder = FolderNameTranslater.UnTranslate(popAccountItem.DownloadToFolder), type = @"POP" }));
            // IMAP accounts are filtered by server address only. An empty DownloadToFolder is
            // shown as the root-folder label instead of being untranslated.
            items.AddRange(RemoteWrapper.GetUsersImapAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(imapAccountItem => imapAccountItem.ServerAddress.ContainsInvariant(this.SearchString)).Select(imapAccountItem => new GridItem { guid = imapAccountItem.Guid, serverName = imapAccountItem.ServerAddress, userName = imapAccountItem.Username, folder = (imapAccountItem.DownloadToFolder == String.Empty) ? GlobalStrings.RootFolder : FolderNameTranslater.UnTranslate(imapAccountItem.DownloadToFolder), type = @"IMAP" }));

            // Column order matters. Index 0 is the edit URL column, reused for double-click below,
            // and the checkbox column keys on guid, which is what CheckedRows later yields.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("guid", @"frmMessageRetrieval.aspx?editid={0}"), 
                new HGCheckBoxColumn("guid"),
                new HGDataColumn("serverName", GlobalStrings.ServerAddress),
                new HGDataColumn("userName", GlobalStrings.User),
                new HGDataColumn("folder", GlobalStrings.DownloadToFolder),
                new HGDataColumn("type", GlobalStrings.Type),
            };
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = items;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(items.Count);
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string row in HyperGrid1.CheckedRows)
            {
                bool afterPopRemoval = false;
                // POP is tried first, and when the guid is a POP account the IMAP lookup is
                // skipped. A guid found in neither list is passed over without any message.
                if (RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row) != null)
                {
                    RemoteWrapper.RemoveUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row);
                    afterPopRemoval = true;
                }

                if (afterPopRemoval == false && RemoteWrapper.GetUsersImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row) != null)
                {
                    RemoteWrapper.RemoveUsersImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row);
                }
            }

            GenerateGrid();
        }

        /// <summary>
        /// Starts retrieval for each checked account, using the same POP-then-IMAP lookup as
        /// delete.
        /// </summary>
        protected void btnRetrieve_Click(object sender, EventArgs e)
        {
            bool gotResult = false;
            foreach (string row in HyperGrid1.CheckedRows)
            {
                bool afterPopRemoval = false;
                if (RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row) != null)
                {
                    RemoteWrapper.RetrievePopMessages(Global.CurrentUser, Global.CurrentUser.EmailAddress, row);
                    afterPopRemoval = true;
                    gotResult = true;
                }

                if (afterPopRemoval == false && RemoteWrapper.GetUsersImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, row) != null)
                {
                    RemoteWrapper.RetrieveImapMessages(Global.CurrentUser, Global.CurrentUser.EmailAddress, row);
                    gotResult = true;
                }
            }

            // The success message appears only if at least one checked guid matched an account.
            // With nothing checked, or no matches, the grid is simply rebuilt.
            if (gotResult)
            {
                ResultSuccess = GlobalStrings.RetrievalAttempted;
            }
            GenerateGrid();
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // Only the first checked row is edited. With none checked, the editor opens without
            // editid, the same as btnNew_Click.
            string editId = HyperGrid1.CheckedRows.Cast<string>().FirstOrDefault();
            Response.Redirect(WebPath.VirtualAppPath + "Main/frmMessageRetrieval.aspx" + (editId != null ? "?editid=" + editId : string.Empty));
        }

        protected void btnNew_Click(object sender, EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "Main/frmMessageRetrieval.aspx");
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            this.SearchBar.TextBox.Text = String.Empty;
            // Storing null clears the session value; the next read of SearchString turns it back
            // into an empty string.
            this.SearchString = null;

            GenerateGrid();
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            // The typed text is saved to session before rebuilding, because GenerateGrid filters
            // on SearchString, not on the text box.
            this.SearchString = this.SearchBar.TextBox.Text;

            GenerateGrid();
        }
    }
}
