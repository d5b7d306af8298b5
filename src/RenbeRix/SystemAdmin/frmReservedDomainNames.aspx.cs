/*
 * Lists the server's reserved domain names from the global mail settings in a sortable grid, with
 * links to edit each one and deletion of the checked rows. The settings are fetched once per
 * request and cached. Each row is keyed by a Base64 form of the lowercased name. Delete decodes
 * those keys, filters the names out of the settings, saves the whole settings object back through
 * RemoteWrapper and rebuilds the grid.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
namespace RenbeRix.SystemAdmin
{
    using ZallaLio.Config.GlobalSettings;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Logs;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Web.Controls;
    using EvbeDex.Web.WebControls;
    using EvbeDex.HyperControls;
    using EvbeDex.Common.Logging;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmReservedDomainNames : CustomPage
    { 
        #region Members

        private GlobalMailSettingsData _globalSettings;

        #endregion

        #region Properties

        /// <summary>
        /// Loaded for Global.CurrentUser on first access and reused by both the grid and Delete
        /// within a request.
        /// </summary>
        private GlobalMailSettingsData GlobalSettings
        {
            get
            {
                if (_globalSettings == null)
                {
                    _globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                }
                return _globalSettings;
            }
        }

        #endregion
 
        protected MenuBar menuReservedDomainNames;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected MenuContext contextRerservedDomains;
        protected UpdatePanel upReservedDomainsGrid;
        protected HyperGrid grdReservedDomains;
        protected LinkButton lnkRefresh;

        #region Event Handling
        protected override void OnInit(EventArgs e)
        {
            grdReservedDomains.SortChanged += grdReservedDomains_SortChanged;
            lnkRefresh.Click += lnkRefresh_Click;
            btnDelete.Click += btnDelete_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ReservedDomainNames;
            // This runs on every load, postbacks included, to tie the grid's selection to the edit
            // and delete menu items.
            contextRerservedDomains.CreateContext(grdReservedDomains, btnEdit, btnDelete);
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }
        #endregion

        #region Methods
        private void GenerateGrid()
        {
            // Sorted once, because this array feeds both the rows and the item count shown in the
            // secondary title.
            var rows = GetReservedDomainsSorted();

            var data = from n in rows
                       select new
                       {
                           ID = GetItemId(n),
                           Name = n,
                           EditUrl = string.Format(VPath + "SystemAdmin/frmReservedDomainName.aspx?item={0}", GetItemId(n))
                       };

            // configure grid
            grdReservedDomains.Columns = new List<HGDataColumn>()
            {
                new HGUrlColumn("EditUrl"),
                new HGCheckBoxColumn("ID"),
                new HGDataColumn("Name", GlobalStrings.DomainName) { AutoSort = "Name" }
            };
            // Columns[0] is the EditUrl column, so double-clicking a row opens the edit page.
            // Reordering the columns would change this.
            grdReservedDomains.DoubleClickUrlColumn = (HGUrlColumn)grdReservedDomains.Columns[0];
            grdReservedDomains.DoubleClickCallback = "DoubleClick";
            grdReservedDomains.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            grdReservedDomains.DataSource = data;
            grdReservedDomains.DataBind();

            SetSecondaryTitleToItemCount(rows.Length);
        }
        
        private string[] GetReservedDomainsSorted()
        {
            // Any sort string without " desc" gives ascending order, including an empty sort.
            if (!grdReservedDomains.SortString.ContainsInvariantSafe(" desc"))
                return GlobalSettings.ServerSettings.reservedDomainNames.OrderBy(d => d).ToArray();
            else
                return GlobalSettings.ServerSettings.reservedDomainNames.OrderByDescending(d => d).ToArray();
        }

        private string GetItemId(string domainName)
        {
            // The ID is lowercased before encoding, so "Example.com" and "example.com" produce the
            // same key. The same key goes into the edit URL's item parameter.
            return ToBase64String(domainName.ToLowerInvariant());
        }

        #endregion

        #region Event handling
        private void grdReservedDomains_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            GenerateGrid();
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            List<string> deletionList = new List<string>();

            // Keys that fail to decode are skipped silently, so one bad key does not stop the
            // others from being deleted.
            foreach (string sid in grdReservedDomains.CheckedRows)
            {
                try
                {
                    deletionList.Add(FromBase64String(sid));
                }
                catch { }
            }

            // Names are compared trimmed and lowercased against the decoded keys. Every stored
            // variant of a name that matches is removed, for example both "Example.com" and
            // "example.com" for the key of "example.com".
            GlobalSettings.ServerSettings.reservedDomainNames = GlobalSettings.ServerSettings.reservedDomainNames.Where(d => !deletionList.Contains(d.Trim().ToLowerInvariant())).ToList();
            // The whole cached settings object is written back, not just the domain list.
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalSettings);
            GenerateGrid();
        }

        #endregion
    
    }
}
