/*
 * Shows the user's folders in a sortable, paged grid with links to open, rename, share and delete
 * each one. Page_Load stores the default sort on the first request and loads the list. Later
 * requests reload it through sorting, refresh or a delete postback. LoadFolders sorts the folders
 * and has the paging helper pick the page's folders and navigation HTML. It then fills a DataTable
 * from SetupGrid with one AddFolder row per folder and binds it through a DataView ordered by
 * SortExpression.
 */
namespace RenbeRix.Main
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using EvbeDex.ZallaLio.Remoting;
    using RenbeRix.HelperClasses;
    using EvbeDex.Web.Controls;
    using global::ZallaLio.RemoteInterface.DataClasses;

    public class frmFolders : CustomPage
    {
        private const string PAGE_Folder = "Folder";
        private const string PAGE_ErrorLoading = "ErrorLoading";
        protected System.Web.UI.HtmlControls.HtmlTableCell ButtonBarBlank;
        protected System.Web.UI.HtmlControls.HtmlTable FolderViewTable;
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
        protected RenbeRix.UserControls.SkinImage Skinimage1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.CustomPageTitle lblTitle;
        protected System.Web.UI.WebControls.Label CounterLabel;
        protected System.Web.UI.WebControls.Label NavigationLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow FooterLabel;
        protected RenbeRix.UserControls.IconBarSeparator sep1;
        protected RenbeRix.UserControls.SkinTextImageButton PropogateImageButton;
        protected HoverGrid HoverGridResults;

        public frmFolders()
        {
            SkinPart = "Standard";
        }

        protected override void OnInit(System.EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Title = "[$TITLE]";
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // This must be stored before any LoadFolders call, since the SortExpression getter
                // fails when view state holds nothing.
                SortExpression = "Name";

                DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

                // Column 6 holds the sharing links and is hidden when the domain has shared
                // folders off or enterprise functionality is missing.
                if (ds.sharedFolders == false || HasEnterpriseFunctionality == false)
                    this.HoverGridResults.Columns[6].Visible = false;

                try
                {
                    LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
                }
                catch (Exception err)
                {
                    Utility.LogError(err, "Error loading folders");
                    ResultFailure = PageString(PAGE_ErrorLoading);
                }
            }
            else if (Request.Form["__EVENTTARGET"] == "deletefolder")
            {
                // The row's Delete link posts the page back with the folder's name in base64.
                string delfolder = FromBase64String(Request.Form["__EVENTARGUMENT"]);
                // A null or empty decoded name deletes nothing.
                if (delfolder != null && delfolder.Length > 0)
                    this.DeleteFolder(delfolder);
            }
        }

        /// <summary>
        /// Appends one row for f, using counter as its order value, and adds its size to the
        /// caller's total; a null folder adds nothing.
        /// </summary>
        private void AddFolder(System.Data.DataTable tbl, Folder f, ref double totalSizeInBytes, int counter)
        {
            if (f == (Folder)null)
                return;

            DataRow row = tbl.NewRow();
            row["order"] = counter;

            row["name"] = f.Name;
            Skins._controls.FolderList foldList = new RenbeRix.Skins._controls.FolderList();
            // This makes one remote call per row; the result picks the folder icon.
            bool shared = RemoteWrapper.IsItemShared(Global.CurrentUser, ZallaLio.RemoteInterface.Sharing.SharingItem.Folder, f.Name);
            row["image"] = "<img src='" + foldList.GetFolderImage(f.Name, shared) + "'>";

            // The name is URL-encoded for the query string and HTML-encoded for display, with
            // backslashes spaced out, so "Inbox\Work" shows as "Inbox \ Work".
            row[PAGE_Folder] = string.Format("<a href='{2}?folder={0}'>{1}</a>",
                System.Web.HttpUtility.UrlEncode(f.Name),
                System.Web.HttpUtility.HtmlEncode(f.Name.Replace(@"\", " \\ ")),
                RenbeRix.HelperClasses.UserInformation.UsersMailPage);

            row["ItemCount"] = (f.TotalMessages).ToString("N0");
            // Bytes are rounded up to whole kilobytes: 1500 gives 1.46, shown as "2 kb". The
            // lowercase "size" still finds the "Size" column through DataTable's case-insensitive
            // fallback lookup.
            row["size"] = Math.Ceiling(((double) f.Size)/1024).ToString("N0") + " kb";

			if (f.RenamingEnabled)
			{
				// UrlEncode leaves apostrophes as they are, so they are escaped by hand to keep
				// them from ending the single-quoted href.
				string rname = @"frmFolderRename.aspx?folder=" + System.Web.HttpUtility.UrlEncode( f.Name ).Replace( "'", "%27" );
				rname = AppendReturnPath(rname, PagePathAndQuery);
				row["RenameLink"] = "&nbsp;&nbsp;<a href='" + rname + "'>" + GlobalString("@Rename") + "</a>";
			}
			
			if (f.SharingEnabled)
			{
				string uorg = @"frmSharingPermissions.aspx?type=folder&data=" + System.Web.HttpUtility.UrlEncode( f.Name ).Replace( "'", "%27" );
				uorg = AppendReturnPath(uorg, PagePathAndQuery);
				row["SharingLink"] = "<a href='" + uorg + "'>" + GlobalString("@SharingLower") + "</a>";
			}

			if (f.DeletingEnabled)
			{
				// The name travels base64-encoded as the postback argument, which Page_Load
				// decodes for DeleteFolder, so quotes and backslashes stay out of the script text.
				string del = "javascript:__doPostBack('deletefolder', '" + ToBase64String( f.Name ) + "')";
				// The confirm text is escaped for a JavaScript string first and then HTML-encoded
				// for the onclick attribute.
				row["DeleteLink"] = string.Format("<a href=\"{0}\" onclick=\"javascript: return confirm('{1}');\">{2}</a>", 
					del, 
					System.Web.HttpUtility.HtmlEncode(string.Format(PageString("DeleteConfirmation"), f.Name.Replace("\\", "\\\\").Replace("'", "\\'"))),
					GlobalString("@Delete"));
			}

            tbl.Rows.Add(row);
            totalSizeInBytes += f.Size;
        }

        /// <summary>
        /// Table columns line up with grid columns 0 to 7 by index, so moving a grid column means
        /// changing these indices. "order" is Int32, so sorting on it is numeric.
        /// </summary>
        private DataTable SetupGrid()
        {
            System.Data.DataTable table = new DataTable("data");

            // Order
            table.Columns.Add("order", Type.GetType("System.Int32"));

            // Name
            table.Columns.Add("name");

            // Image column
            this.HoverGridResults.Columns[0].HeaderText = string.Empty;
            table.Columns.Add("image");

            // Folder column
            this.HoverGridResults.Columns[1].HeaderText = string.Empty;
            table.Columns.Add(PAGE_Folder);
            this.HoverGridResults.Columns[2].HeaderText = GlobalString("@Folder");

            // Item Count column
            table.Columns.Add("ItemCount");
            this.HoverGridResults.Columns[3].HeaderText = PageString("Items");

            // Folder Size column
            table.Columns.Add("Size");
            this.HoverGridResults.Columns[4].HeaderText = GlobalString("@Size");

            // Rename column
            table.Columns.Add("RenameLink");
            this.HoverGridResults.Columns[5].HeaderText = string.Empty;

            // Permissions column
            table.Columns.Add("SharingLink");
            this.HoverGridResults.Columns[6].HeaderText = string.Empty;

            // Delete column
            table.Columns.Add("DeleteLink");
            this.HoverGridResults.Columns[7].HeaderText = string.Empty;

            return table;
        }

        private void LoadFolders(Folder[] folders, bool resetPageNumber)
        {
            // The array is ordered using Folder's own comparison before paging. The DataView sort
            // below only reorders rows within the shown page.
            Array.Sort(folders);
            string returnPath = this.BuildReturnPath(resetPageNumber);
            object[] pagedFolders;
            // Returns the navigation HTML and fills pagedFolders with the folders to show.
            NavigationLabel.Text = RenbeRix.HelperClasses.Paging.PagingBuilder.BuildPagingGridHtml(folders, out pagedFolders, 15, 10, returnPath, resetPageNumber);

            double totalSizeInBytes = 0;
            int itemCounter = 0;

            DataTable messagesTable = this.SetupGrid();
            foreach (Folder f in pagedFolders)
                this.AddFolder(messagesTable, f, ref totalSizeInBytes, itemCounter++);

            DataView displayView = messagesTable.DefaultView;
            // SortExpression names a column, optionally with " desc", e.g. "Name desc".
            displayView.Sort = SortExpression;
            HoverGridResults.DataSource = displayView;
            HoverGridResults.DataBind();
            // The grid builds its rows during DataBind, so the view and table are not needed
            // afterwards.
            displayView.Dispose();
            displayView = null;
            messagesTable.Clear();
            messagesTable.Dispose();
            messagesTable = null;
        }

        /// <summary>
        /// With resetPageNumber set, the return URL points at page 1.
        /// </summary>
        private string BuildReturnPath(bool resetPageNumber)
        {
            string returnPath;
            if (resetPageNumber)
                returnPath = RenbeRix.HelperClasses.Paging.PagingBuilder.BuildPageUrl(PagePathAndQuery, 1);
            else
                returnPath = RenbeRix.HelperClasses.Paging.PagingBuilder.BuildPageUrl(PagePathAndQuery);

            return returnPath;
        }
        private string SortExpression
        {
            get { return ViewState["___SortExpression"].ToString(); }
            set { ViewState["___SortExpression"] = value; }
        }

        /// <summary>
        /// Failures are logged and reported, then the list is reloaded either way. An error from
        /// that reload is not caught here.
        /// </summary>
        private void DeleteFolder(string name)
        {
            try
            {
                RemoteWrapper.DeleteFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, name);
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Failed to delete folder: " + name);
                ResultFailure = string.Format( PageString("DeleteError"), name);
            }
            LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
        }

        private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // Clicking the current column flips it to descending. With "Name" stored, clicking
            // Name stores "Name desc". Clicking again compares "name desc" with "name" and
            // restores "Name".
            if (SortExpression.ToLower() == e.SortExpression.ToLower())
                SortExpression = e.SortExpression + " desc";
            else
                SortExpression = e.SortExpression;

            try
            {
                LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
            }
            catch (Exception err)
            {
                Utility.LogError(err, "Error loading folders");
                ResultFailure = PageString(PAGE_ErrorLoading);
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Unlike Page_Load and the sort handler, this reload has no local error handling.
            LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
        }
    }
}
