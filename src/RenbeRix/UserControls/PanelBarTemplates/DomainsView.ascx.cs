using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common.Logging;
using ZallaLio.RemoteInterface.DataClasses;
using System.Xml.Linq;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GridColumn;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Security;

namespace RenbeRix.UserControls.PanelBarTemplates
{
	public class DomainsView : ZallaLioPanelItem
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl SectionHeader;
		protected EvbeDex.Web.WebControls.MenuBar menuDomains;
		protected EvbeDex.Web.WebControls.MenuItem btnNewDomain;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected EvbeDex.Web.WebControls.MenuItem menuDomainActions;
		protected EvbeDex.Web.WebControls.MenuItem menuSelectAll;
		protected EvbeDex.Web.WebControls.MenuItem menuEdit;
		protected EvbeDex.Web.WebControls.MenuItem menuDelete;
		protected EvbeDex.Web.WebControls.MenuItem menuManage;
		protected EvbeDex.Web.WebControls.MenuItem menuExportCSV;
		protected EvbeDex.Web.WebControls.MenuContext contextMenuDomains;
		protected SearchBar searchBarDomains;
		protected LinkButton lnkFilter;
		protected SuperHyperGrid grdDomains;
		protected EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;

		/// <summary>
		/// This class contains meta data used by the grid display for a PanelItem. It holds all of the data
		/// for the most recent filtering, sorting, and column values that have been applied to the grid.
		/// </summary>
		[Serializable]
		public class DomainMetaData
		{
			/// <summary>Current isEnabled grid value</summary>
			public bool IsEnabled = false;
			/// <summary>Current skin path</summary>
			public string SkinPath = null;
			/// <summary>Current filter string</summary>
			public string SearchString = null;
			/// <summary>Current sort type</summary>
			public string SortType = null;
			/// <summary>Current sort direction</summary>
			public bool SortAscending = false;
			/// <summary>Current category</summary>
			public string Category = null;
		}

		/// <summary>Gets the skin path for the current page</summary>
		public string SkinPath
		{
			get { return WebPath.VirtualSkinPath + Page.Theme + "/"; }
		}

        /// <summary>Gets the domains grid user data that is currently stored in session</summary>
        /// <param name="sessionKey">The session key value for this users session</param>
        public static DomainMetaData GetDomainMetaData(string sessionKey)
        {
            // Metadata is stored per session key, so separate logins in one browser session keep
            // separate grid state. A missing or wrong-typed entry is replaced with defaults and
            // stored, so callers never get null.
            var gridData = HttpContext.Current.Session["DomainsSection" + sessionKey] as DomainMetaData;
            if (gridData == null)
            {
                gridData = new DomainMetaData();
                HttpContext.Current.Session["DomainsSection" + sessionKey] = gridData;
            }

            return gridData;
        }

        /// <summary>Returns the warning message to new the user to select an item</summary>
        public string SelectOneItem
        {
            get { return GlobalStrings.NoItemSelected; }
        }
        /// <summary>Returns the warning message for multiple items selected</summary>
        public string NoMultipleItems
        {
            get { return GlobalStrings.EditErrorText; }
        }
        

		#region Accessors
        protected override void OnInit(EventArgs e)
        {
            SectionHeader.InnerText = GlobalStrings.Domains;
            grdDomains.GetUidsFunc = new GetUidsDelegate(GetUids);

            searchBarDomains.DoSearch += btnFilter_Click;
            lnkFilter.Click += btnRefresh_Click;
            searchBarDomains.ClearSearch += btnClear_Click;
            btnDelete.Click += new EventHandler(btnDelete_Click);
            menuDomains.Clicked += menuDomains_Clicked;

            base.OnInit(e);
        }

        /// <summary>Event handler for when an item in the menu with the "Actions" parent gets clicked</summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The event arguments that contain the ClientCommand string</param>
        private void menuDomains_Clicked(object sender, EvbeDex.Web.WebControls.MenuClickedEventArgs e)
        {
            switch (e.ClickedItem.Value.ToLowerInvariant())
            {
                case "exportcsvall":
                    ExportCSVAll();
                    break;
            }
        }

        /// <summary>Calls the export domains to CSV function from the tab</summary>
        private void ExportCSVAll()
        {
            // The setTimeout defers the export until the postback response has been applied in the
            // browser.
            ScriptManager.RegisterStartupScript(this, GetType(), "export", "setTimeout(function(){DoExport('" + WebPath.VirtualAppPath + "SystemAdmin/frmDomainsExport.aspx');},1);", true);
        }
		#endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Records this view in the hash cookie so the top bar reopens on domains; any
                // cookie failure is ignored so the page still loads.
                var domainsCookie = CookieParser.ModifyValueInCookie(Request, "STHashCookie", "TopBarSection", "AdminDomainsView");
                if (domainsCookie != null && domainsCookie.Value != null)
                    Response.Cookies.Set(domainsCookie);
            }
            catch
            {
            }

			string checkedRow;
			// Restores a row checked before the panel was reloaded, so the selection survives
			// switching panels.
			if (IsPanelLoaded("Domains", out checkedRow))
				grdDomains._actualCheckedRows.Add(checkedRow);

            // Sort and search are reset to name ascending with no filter on the first load, so state
            // saved in session only lasts for postbacks and callbacks of the current page view.
            var gridData = GetDomainMetaData(SessionKey);
            gridData.SkinPath = SkinPath;
            if (!Page.IsPostBack)
            {
                gridData.SortType = "Name";
                gridData.SortAscending = true;
                gridData.SearchString = "";
            }


            grdDomains.ClearInternalCheckedRows();
            grdDomains.UseAutoSelect = true;
            if (!Page.IsPostBack)
                searchBarDomains.TextBox.Text = gridData.SearchString;

            GenerateGrid(grdDomains, false, SessionKey);
            SetControlTitle();

            btnNewDomain.ClientSideCommand = GetNewDomainUrl();

            menuDelete.ClientSideCommand = btnDelete.GetDeleteScript();
            grdDomains.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            // The impersonation menu entry is offered only when the signed-in system admin exists
            // and allows impersonation.
            var systemAdmin = RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, Global.CurrentUser.AdminId);
            if (systemAdmin != null && systemAdmin.AllowImpersonation)
            {
                menuManage.Visible = true;
                contextMenuDomains.CreateContext(grdDomains, null, menuEdit, menuDelete, menuManage);
            }
            else
            {
                menuManage.Visible = false;
                contextMenuDomains.CreateContext(grdDomains, null, menuEdit, menuDelete);
            }
        }

        /// <summary>Returns the url for creating a new domain</summary>
        public string GetNewDomainUrl()
        {
            return "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath + "SystemAdmin/frmDomain.aspx', 800, 600);";
        }

        /// <summary>Returns the url for editing a domain</summary>
        /// <param name="domain">The domain we'll be setting up in the edit window</param>
        public string GetEditDomainUrl(string domain)
        {
            // The domain name is put into the query string as is, without URL encoding.
            return "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath + "SystemAdmin/frmDomain.aspx?popup=true&domain=" + domain + "', 800, 600);";
        }

		/// <summary>Sets the title bar count with the user and domain counts</summary>
		public void SetControlTitle()
		{
            SystemAdminQuickStats stats;
            string statText;
            try
            {
                // If the stats call fails, the title falls back to the plain section name instead
                // of breaking the page.
                stats = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);

                statText = ResourceStringHelper.FormatItemCounter(stats.totalSites, GlobalStrings.DomainCounterFormatterSingular, GlobalStrings.DomainCounterFormatterPlural) + ", " + ResourceStringHelper.FormatItemCounter(stats.totalUsers, GlobalStrings.UserCounterFormatterSingular, GlobalStrings.UserCounterFormatterPlural);
            }
            catch
            {
                statText = GlobalStrings.Domains;
            }

		    // The counter text is placed inside a single-quoted script string, so it must contain
		    // no unescaped quote.
		    ScriptManager.RegisterStartupScript(this, GetType(), "SysAdminStats", "SetControlTitle('" + statText + "');", true);
		}

        /// <summary>Deletes a domain along with all the domain's users and all data associated with those users</summary>
        /// <param name="delDomain">The domain we're going to delete</param>
        private void DeleteDomain(string delDomain)
        {
            try
            {
                const bool deleteStorage = true; // Remove the domain's and all of the child user's storage directories
                // The current user is cleared before the remote calls, so they run with a null
                // user.
                Global.CurrentUser = null;
                // Users are listed before the domain is deleted; afterwards they can no longer be
                // listed, and their addresses are needed to find spelling dictionaries.
                var usersList = RemoteWrapper.ListUsers(Global.CurrentUser, delDomain);
                RemoteWrapper.DeleteDomain(Global.CurrentUser, delDomain, deleteStorage);
                AdministrativeLog.Instance.Log(string.Format("Domain '{0}' deleted by '{1}'", delDomain, Global.CurrentAdmin), LogLevels.Information);

                //Delete spellcheck dictionaries for the very unlikely case the
                //the domain/user is recreated later.
                var spellDir = WebPath.PhysicalSpellPath;
                if (Directory.Exists(spellDir))
                {
                    var filesList = Directory.GetFiles(spellDir);
                    foreach (var user in usersList)
                    {
                        // Deletes only the first file whose path contains the user's address, then
                        // moves on to the next user.
                        foreach (var file in filesList)
                        {
                            if (!file.Contains(user.EmailAddress)) continue;
                            File.Delete(file);
                            break;
                        }
                    }
                }

                var jsFunction = "if (top._extContentElement.contentWindow.UpdateGrid) top._extContentElement.contentWindow.UpdateGrid();";
                ScriptManager.RegisterStartupScript(this, GetType(), "updategrid", jsFunction, true);
            }
            catch (Exception ex)
            {
                HelperClasses.Misc.Utility.LogError(ex, "Domain Deletion Failed: " + delDomain);
            }

            // The cached totals are dropped whether or not the delete worked, so the next title
            // shows fresh counts.
            HttpContext.Current.Cache.Remove("SystemAdminQuickStats");
        }
        
        /// <summary>Impersonates a domain admin or admin for the domains page</summary>
        /// <param name="domainName">The name of the domain whose admin we're going to impersonate</param>
        private void ImpersonateDomain(string domainName)
        {
            // Check to see if we can find the domain
            if (RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, domainName) == null)
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "popup", "CloseImpersonationWindow();", true);
                GenerateGrid(grdDomains, false, SessionKey);
                return;
            }

            // Get the current primary domain admin
            UserData result = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentAdmin, domainName);
            // With no primary admin set, the first domain admin found is promoted to primary
            // before sign-in. If none exists, nothing is impersonated and the grid is rebuilt.
            if (result.Equals(UserData.Empty))
            {
                result = GetFirstDomainAdmin(domainName);
                if (result.Equals(UserData.Empty))
                {
                    GenerateGrid(grdDomains, false, SessionKey);
                    return;
                }
                RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, domainName, result.UserName);
            }
            // Signs in as the domain admin with that admin's stored credentials; the new session
            // becomes the current user.
            Global.CurrentUser = LoginHelper.DoLogin(result.EmailAddress, result.Password, true, "");

            ScriptManager.RegisterStartupScript(this, GetType(), "popup", "OpenImpersonationWindow();", true);
        }

        /// <summary>Returns the first domain admin for a specified domain</summary>
        /// <param name="domainName">The domain we specify to find the first domain admin for</param>
        private UserData GetFirstDomainAdmin(string domainName)
        {
            var results = RemoteWrapper.ListUsers(Global.CurrentUser, domainName);
            foreach (var item in results)
            {
                if (item.SecurityFlags.IsDomainAdmin) return item;
            }
            return UserData.Empty;
        }
        
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // An alert is shown when nothing is checked; the loop below then has no rows to act
            // on.
            if (grdDomains.CheckedRows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "alert", "ShowAlertWindow('" + SelectOneItem + "');", true);
            }

		    // Each checked domain is deleted in turn; the checks are cleared afterwards so removed
		    // names are not carried into the rebuilt grid.
		    foreach (string t in grdDomains.CheckedRows)
		    {
		        DeleteDomain(t);
		    }
		    grdDomains.ClearInternalCheckedRows();
		    GenerateGrid(grdDomains, false, SessionKey);
		    SetControlTitle();
		}

        private void btnManage_Click(object sender, EventArgs e)
        {
            // Only the first checked domain is impersonated, even when several are checked.
            string key = grdDomains.CheckedRows.FirstOrDefault();
            if (key != null)
                ImpersonateDomain(key);
            GenerateGrid(grdDomains, false, SessionKey);
        }

        private void searchBarDomains_Clear(object sender, EventArgs e)
        {
            var gridData = GetDomainMetaData(SessionKey);
            searchBarDomains.TextBox.Text = gridData.SearchString = "";

            grdDomains.ClearInternalCheckedRows();
            GenerateGrid(grdDomains, false, SessionKey);
            SetControlTitle();
        }

        /// <summary>Refresh grid button event handler, triggers the refresh function</summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            grdDomains.UseAutoFocus = false;
            GenerateGrid(grdDomains, false, SessionKey);
            SetControlTitle();
        }

        /// <summary>Button event handler for filtering the mailboxes list from the search box</summary>
        /// <remarks>This is the event handler for the search box's event, whick registers when the user hits the enter key in the text box.</remarks>
        private void btnFilter_Click(object sender, EventArgs e)
        {
            var gridData = GetDomainMetaData(SessionKey);
            gridData.SearchString = searchBarDomains.TextBox.Text;
            grdDomains.UseAutoFocus = false;
            grdDomains.ClearInternalCheckedRows();
            GenerateGrid(grdDomains, false, SessionKey);

        }

        /// <summary>Server side event handler for clearing the search criteria</summary>
        /// <remarks>This functionality just sets the search string to be an empty string, and resets the page bar.  This causes the full list to be returned.</remarks>
        private void btnClear_Click(object sender, EventArgs e)
        {
            var gridData = GetDomainMetaData(SessionKey);
            searchBarDomains.TextBox.Text = gridData.SearchString = "";

            grdDomains.ClearInternalCheckedRows();
            GenerateGrid(grdDomains, false, SessionKey);
        }


        private void searchBarDomains_DoSearch(object sender, SearchBarDoSearchEventArgs e)
        {
            grdDomains.ClearInternalCheckedRows();

            var gridData = GetDomainMetaData(SessionKey);
            gridData.SearchString = searchBarDomains.TextBox.Text;

            grdDomains.UseAutoFocus = true;
            GenerateGrid(grdDomains, false, SessionKey);
            SetControlTitle();
        }

        /// <summary>Generates the domains grid</summary>
        /// <param name="superHyperGrid">The grid we're going to generate</param>
        /// <param name="isCallback">If the grid generation is from a callback</param>
        /// <param name="sessionKey">The session key for the login session</param>
        /// <returns>Returns a SuperHyperGrid</returns>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid superHyperGrid, bool isCallback, string sessionKey)
        {
            var gridData = GetDomainMetaData(sessionKey);

            // A delete flagged in session by another request clears the checked rows once; the
            // flag is removed so the next build keeps selections.
            if (HttpContext.Current.Session["DomainsViewDeleteClicked"] != null)
            {
                HttpContext.Current.Session.Remove("DomainsViewDeleteClicked");
                superHyperGrid.ClearInternalCheckedRows();
            }

            CreateColumns(superHyperGrid, sessionKey, gridData);

            // Loads a window from 50 rows above to 75 rows below the visible row, so nearby
            // scrolling needs no round trip. At VisibleRow 20 the start is clamped to 0 and the
            // window is 0 to 95.
            var startRow = superHyperGrid.VisibleRow - 50;
            var endRow = superHyperGrid.VisibleRow + 75;
            if (startRow < 0) startRow = 0;

            int virtualCount;
            long lastUpdate;

            var grdData = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startRow, endRow);
            superHyperGrid.DataSource = grdData;

            // The last-update value travels to the client as the dirty key, so the grid can tell
            // when its cached rows are stale.
            superHyperGrid.dirtyKey = lastUpdate.ToString();
            superHyperGrid.SessionKey = sessionKey;
            superHyperGrid.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
            superHyperGrid.WebServiceKey = "DomainsView";
            superHyperGrid.StartRow = startRow;
            superHyperGrid.TotalRows = virtualCount;

            superHyperGrid.DataBind();

            return superHyperGrid;
        }

        /// <summary>Creates the columns for a domains grid</summary>
        /// <param name="superHyperGrid">The grid we're going to create the columsn for</param>
        /// <param name="sessionKey">The session key of the current logged in user</param>
        /// <param name="data">The meta data for this grid we're loading from the session cache</param>
        private static void CreateColumns(SuperHyperGrid superHyperGrid, string sessionKey, DomainMetaData data)
        {
            superHyperGrid.ShowHeader = false;
            superHyperGrid.Columns.Clear();
            superHyperGrid.EmptyPreviewUrl = WebPath.VirtualAppPath + "Main/frmEmptyPreviewOuter.aspx?type=domains";

            // The checkbox column is keyed by Name, so checked-row values are domain names, which
            // DeleteDomain and ImpersonateDomain take directly.
            superHyperGrid.Columns.Add(new HGCheckBoxColumn("Name"));

            var header = new DomainsColumnFactory();
            superHyperGrid.AddColumn(new HGMultiLineData(header.GenerateMultiLineString(),
                new HGMultiLineData.HGMultiHeaderItem("Domain")
            )
            {
                CssClass = "emphasize",
                HorizontalAlign = HorizontalAlign.Left,
                InsertWBRs = false,
                MinWidth = new Unit("100px"),
                MaxWidth = new Unit("400px"),
                HtmlEncode = false,
                HideOverflow = true,
                NoDataStrings = header.GenerateEmptyStringValues(),
                PrefixStrings = header.GeneratePrefixStringValues()
            });

            // The preview link URL-encodes the name, while the double-click edit link below does
            // not.
            var urlDblClick = new HGUrlColumn("Name", WebPath.VirtualAppPath + "SystemAdmin/frmDomainDetails.aspx?domain={0}") { UrlEncode = true, };
            superHyperGrid.AddColumn(urlDblClick);
            superHyperGrid.PreviewUrlColumn = urlDblClick;
			superHyperGrid.PreviewPaneCallback = "NavPreviewPane";

	        var rightDblClick = new HGUrlColumn("Name", WebPath.VirtualAppPath + "SystemAdmin/frmDomain.aspx?domain={0}");
	        superHyperGrid.AddColumn(rightDblClick);

            superHyperGrid.DoubleClickUrlColumn = rightDblClick;
			superHyperGrid.DoubleClickCallback = "DoubleClick";
        }

		private List<string> GetUids(string start, string end, bool all)
		{
			int count;
			long lastUpdate;

			// Asks for every row (0 to int.MaxValue) so that indexes line up with the full sorted
			// and filtered list the grid shows; the window clamp in GetGridDataSource keeps the
			// Take count in range.
			var list = GetGridDataSource(SessionKey, out count, out lastUpdate, 0, int.MaxValue).Select(n => n.Name).ToList();

			if (all)
				return list;

			var startIndex = list.IndexOf(start);
			var endIndex = list.IndexOf(end);

			// An unknown start or end name, or a start that sorts after end, yields an empty list
			// rather than an exception from GetRange.
			if (startIndex == -1 || endIndex == -1 || startIndex > endIndex)
				return new List<string>();

			// The row named by end is included; for start at 2 and end at 5 it returns the names
			// at 2, 3, 4 and 5. When start and end are the same name the list holds that name.
			return list.GetRange(startIndex, endIndex - startIndex + 1);
		}

        /// <summary>Generates the data source for the domains grid</summary>
        /// <param name="sessionKey">The session key of the current logged in user</param>
        /// <param name="virtualCount">The virtual count of the grid</param>
        /// <param name="lastUpdate">The latest updated date and time of these items</param>
        /// <param name="startRow">The starting row index</param>
        /// <param name="endRow">The ending row index</param>
        /// <returns>DomainData list structure</returns>
        public static List<DomainData> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            lastUpdate = 0;
            var managedPanel = GetDomainMetaData(sessionKey);
            List<DomainData> results;

            if (string.IsNullOrEmpty(managedPanel.SearchString))
            {
                results = new List<DomainData>(RemoteWrapper.ListDomains(Global.CurrentAdmin));
            }
            else
            {
                results = new List<DomainData>(RemoteWrapper.ListDomains(Global.CurrentAdmin, managedPanel.SearchString, true));
                // A search can return the same domain more than once, so rows are reduced to one
                // per Name; the grid and GetUids rely on Name as the row key.
                results = results.DistinctBy(o => o.Name).ToList();
            }
            // The total is taken before paging, so the grid can size its scroll area for all
            // matches while only one window of rows is sent.
            virtualCount = results.Count;

            if (startRow < 0) startRow = 0;
            // Clamps the window to the result size so Take never gets more than is left. For 30
            // domains and a request of 0 to 125, endRow becomes 30 and all 30 are returned.
            if (endRow > results.Count) endRow = virtualCount;

            //Sorting
			if(managedPanel.SortType.EqualsInvariant("name"))
			    results = managedPanel.SortAscending ? results.OrderBy(p => p.Name).ToList() : results.OrderByDescending(p => p.Name).ToList();
			if(managedPanel.SortType.EqualsInvariant("isenabled"))
		        results = managedPanel.SortAscending ? results.OrderBy(p => p.IsEnabled).ToList() : results.OrderByDescending(p => p.IsEnabled).ToList();

			if(managedPanel.SortType.EqualsInvariant("sizemb"))
		        results = managedPanel.SortAscending ? results.OrderBy(p => p.SizeMb).ToList() : results.OrderByDescending(p => p.SizeMb).ToList();

			if(managedPanel.SortType.EqualsInvariant("usercount"))
		        results = managedPanel.SortAscending ? results.OrderBy(p => p.UserCount).ToList() : results.OrderByDescending(p => p.UserCount).ToList();
                       
            return results.Skip(startRow).Take(endRow - startRow).ToList();
        }
    }
}
