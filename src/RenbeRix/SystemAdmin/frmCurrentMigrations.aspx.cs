/*
 * Lists the current user's migrations, filtered by a destination-address search and sorted by a
 * chosen column, and lets the user remove checked migrations from the queue. The search text and
 * the sort expression are both kept in Session, so they persist across postbacks within the same
 * session. GenerateGrid is the single rebuild path: it fetches the migrations, applies the filter
 * and ordering with dynamic LINQ, sets the columns, binds the grid and then shows the item count.
 * The search bar, sort changes, grid regeneration requests, Refresh and End Migration all finish
 * by calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using ZallaLio.Common.Config.MailRetrieval;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings;

namespace RenbeRix.SystemAdmin
{
    public class frmCurrentMigrations : CustomPage
    {
        protected MenuBar menuOnlineUsers;
        protected MenuItem btnEndMigration;
        protected MenuItem btnRefresh;
        protected MenuContext contextCurrentMigrations;
        protected UserControls.SearchBar SearchBar;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        private string SearchString
        {
            get
            {
                // An empty value means no filter, because GenerateGrid skips the Where clause when
                // SearchString is empty.
                if (Session["LastOUSearchStrString"] == null) return string.Empty;
                return (string)Session["LastOUSearchStrString"];
            }
            set { Session["LastOUSearchStrString"] = value; }

        }

        /// <summary>
        /// Defaults to DestinationAddress. The same string is also passed back to the grid, so the
        /// grid's current sort matches what OrderBy used.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastOnlineUsersSortString"] == null) return "DestinationAddress";
                return (string)Session["LastOnlineUsersSortString"];
            }
            set { Session["LastOnlineUsersSortString"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            SearchBar.DoSearch += new EventHandler<UserControls.SearchBarDoSearchEventArgs>(btnGo_Click);
            SearchBar.ClearSearch += new EventHandler(btnClear_Click);
            HyperGrid1.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(HyperGrid1_RegenerateGrid);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            btnEndMigration.Click += new EventHandler(btnEndMigration_Click);
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = Strings.MENU.CurrentMigrations;
            

            // Runs on every request, postbacks included, so the End Migration item is tied to the
            // grid's context menu before any click handler runs.
            contextCurrentMigrations.CreateContext(HyperGrid1, null, btnEndMigration);
            if (!IsPostBack)
            {
                // Restores the saved search into the box, so the text shown matches the filter
                // applied on first render.
                SearchBar.TextBox.Text = SearchString;
                GenerateGrid();
            }
        }

        private void GenerateGrid()
        {
            var migrationsData = RemoteWrapper.GetCurrentMigrations(Global.CurrentUser);
            var query = migrationsData.AsQueryable();
            // The match ignores case because both sides are lowered. Rows with no destination
            // address are skipped, so ToLower is never called on null. For example, the search
            // "ADMIN" becomes "admin" and keeps a row whose address contains "sysadmin".
            if (!string.IsNullOrEmpty(SearchString))
                query = query.Where("DestinationAddress != null && DestinationAddress.ToLower().Contains(@0)", SearchString.ToLower());
            // ToList lets results.Count be read below without running the query again.
            var results = query.OrderBy(SortString).ToList();
            ShowGridFooter = true;

            HyperGrid1.SortString = SortString;
            HyperGrid1.Columns = new List<HGDataColumn>
                {
                    new HGCheckBoxColumn("ID"),
                    new HGDataColumn("DestinationAddress", GlobalStrings.User) {AutoSort = "DestinationAddress"},
                    new HGDataColumn("statusString", GlobalStrings.Status) { AutoSort = "statusString"},
                };
            HyperGrid1.DataSource = results;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(results.Count);
        }

        private void btnEndMigration_Click(object sender, EventArgs e)
        {
            // Each checked row id comes from the ID check box column and must parse as a Guid.
            // Otherwise the Guid constructor throws FormatException and the loop stops, leaving
            // the later rows in the queue.
            foreach (string id in HyperGrid1.CheckedRows)
            {
                RemoteWrapper.RemoveFromMigrationQueue(new Guid(id));
            }
            GenerateGrid();
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            // Trimmed, so leading or trailing spaces do not become part of the Contains match.
            SearchString = SearchBar.TextBox.Text.Trim();
            GenerateGrid();
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Storing an empty string makes GenerateGrid skip the filter entirely.
            SearchString = "";
            GenerateGrid();
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        protected void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }
    }
}
