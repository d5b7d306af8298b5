/*
 * Shows the global trusted sender list, domain and address entries together, in a grid with
 * search, sorting, refresh and multi-row delete. OnInit wires the handlers; the Load handler
 * rebuilds the grid on every request, and search, sort, refresh and delete handlers rebuild it
 * again after changing state. The sort string lives in a per-page metadata object kept in session
 * under a random key held in view state, while the search text is kept directly in view state.
 * Each build fetches fresh global mail settings, so the grid always reflects the current remote
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.UserControls;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using System.Web.UI.WebControls;
using EvbeDex.Web.WebControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
	public partial class frmTrustedSenders : CustomPage
    {
        protected MenuBar menuTrustedSenders;
        protected MenuItem btnNew;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextTrustedSenders;
        protected SearchBar SearchBar;
        protected UpdatePanel UP1;
        protected HyperGrid HyperGrid1;
        protected LinkButton lnkRefresh;
        
        #region MetaData Accessor
        private TrustedSenderMetaData PageMetaData
        {
            get { return GetUserMetaData(SessionKey); }
        }

        /// <summary>
        /// A 32-character hex GUID with no dashes ("n" format), created once and kept in view
        /// state, so each open copy of the page gets its own session entry across postbacks.
        /// </summary>
        protected string SessionKey
        {
            get
            {
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");

                return (string)ViewState["sessionKey"];
            }
        }
	    #endregion MetaData Accessor

        #region Properties

	    private string SearchString
	    {
		    // A missing value reads as an empty string rather than null.
		    get { return (string)ViewState["searchstring"] ?? ""; }
		    set { ViewState["searchstring"] = value; }
	    }
        #endregion Properties

        #region Page Accessor
        /// <summary>
        /// Returns the stored object if the session has one, otherwise stores and returns a new
        /// one; with no HTTP context or session it returns a fresh object that is not kept, so
        /// changes to it are lost.
        /// </summary>
        public static TrustedSenderMetaData GetUserMetaData(string sessionKey)
        {
            if (HttpContext.Current != null &&
                HttpContext.Current.Session != null &&
                HttpContext.Current.Session[sessionKey] != null)
            {
                return (TrustedSenderMetaData)HttpContext.Current.Session[sessionKey];
            }

            if (HttpContext.Current != null &&
                HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session[sessionKey] = new TrustedSenderMetaData();
                return (TrustedSenderMetaData)HttpContext.Current.Session[sessionKey];
            }

            return new TrustedSenderMetaData();
        }

        #endregion

        #region Form Controls
        protected override void OnInit(EventArgs e)
        {
            lnkRefresh.Click += lnkRefresh_Click;
            btnDelete.Click += btnDelete_Click;
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;

            SearchBar.DoSearch += SearchBarOnDoSearch;
            SearchBar.ClearSearch += SearchBarOnClearSearch;
            Load += frmTrustedSenders_Load;

            // Handlers are attached before the base initialization so they are in place for this
            // request's later events.
            base.OnInit(e);
        }

	    private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The grid's sort string is stored in session metadata and later fed to the Dynamic
            // LINQ OrderBy.
            PageMetaData.SortString = args.SortString;
            GenerateGrid();
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            // Each checked row ID is removed from the same fetched settings object, which is then
            // saved in a single call.
            foreach (string id in HyperGrid1.CheckedRows)
            {
                data.EmailWhitelist.RemoveID(id);
                AdministrativeLog.Instance.Log(string.Format("Trusted sender(s) deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Verbose);
            }
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, data);
            GenerateGrid();
        }

	    private void SearchBarOnClearSearch(object sender, EventArgs eventArgs)
	    {
		    SearchString = "";
		    GenerateGrid();
	    }

	    private void SearchBarOnDoSearch(object sender, SearchBarDoSearchEventArgs searchBarDoSearchEventArgs)
	    {
		    SearchString = searchBarDoSearchEventArgs.Query;
		    GenerateGrid();
	    }

	    private void frmTrustedSenders_Load(object sender, EventArgs e)
        {
			Title = GlobalStrings.TrustedSenders;

			// Attaches the context menu to the grid with the edit and delete items.
			contextTrustedSenders.CreateContext(HyperGrid1, new object[] { btnEdit, btnDelete });
            if (!IsPostBack)
            {
                // Skin path is recorded only on the first request of this page.
                PageMetaData.SkinPath = SkinImages;
            }
            
            GenerateGrid();
        }
        #endregion

        #region Grid Generating

        private void GenerateGrid()
        {
            // perform initial sort if required
            if (PageMetaData.SortString.IsNullOrEmpty())
            {
                // Default ordering is by the Value property when no sort has been chosen.
                PageMetaData.SortString = "Value";
            }

            var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            // Domain entries come first, then address entries; the search filter runs before the
            // string-based Dynamic LINQ sort, e.g. "Value".
            var items = settings.EmailWhitelist.DomainEntries
                .Concat(settings.EmailWhitelist.AddressEntries)
                .Where(i => i.Value.ContainsInvariant(SearchString))
                .AsQueryable()
                .OrderBy(PageMetaData.SortString)
                .ToList();

            // Columns are recreated on every build; the first column's URL gets the row ID
            // substituted for {0}.
            HyperGrid1.Columns = new List<HGDataColumn>
                {
					new HGUrlColumn("ID", WebPath.VirtualAppPath + "SystemAdmin/frmTrustedSender.aspx?id={0}"),
                    new HGCheckBoxColumn("ID"),
                    new HGDataColumn("Value", GlobalStrings.Value){AutoSort = "Value"},
                    new HGDataColumn("Description", GlobalStrings.Description){Width = 400, AutoSort = "Description"}
                };

            // Relies on the URL column being at index 0 of the list above.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = items;
            HyperGrid1.DataBind();

            // The count shown is of the filtered items, not the whole list.
            SetSecondaryTitleToItemCount(items.Count);
        }
        #endregion //Grid Generating

        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType]
        public class TrustedSenderMetaData
        {
			public string SkinPath { get; set; }

			public string SearchString { get; set; }

			public string SortString { get; set; }

			public string Filter { get; set; }
		}
    }
}
