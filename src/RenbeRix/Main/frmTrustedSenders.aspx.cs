using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using WildCard = EvbeDex.ZallaLio.MailStore.WildCard;

namespace RenbeRix.Main
{
    /// <summary>
    /// The Trusted Senders page.
    /// </summary>
    public partial class frmTrustedSenders : CustomPage
    {
        #region Metadata

        /// <summary>
        /// The metadata associated with the page which is kept only in the session.
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType]
        private class TrustedSendersMetaData
        {
            /// <summary>
            /// The path for back end images.
            /// </summary>
            public string SkinPath { get; set; }
            /// <summary>
            /// The sort string.
            /// </summary>
            public string SortString { get; set; }
            /// <summary>
            /// The filter.
            /// </summary>
            public string Filter { get; set; }
            /// <summary>
            /// The domain level.
            /// </summary>
            public bool DomainLevel { get; set; }
        }

        // NOTE: Please see the class definition for <see cref="TrustedSendersMetaData"/>
        private TrustedSendersMetaData PageMetaData
        {
            get { return GetTrustedSendersMetaData(SessionKey); }
        }

        // NOTE: Please see the class definition for <see cref="TrustedSendersMetaData"/>
        private static TrustedSendersMetaData GetTrustedSendersMetaData(string sessionKey)
        {
            // The page state lives in the session under a key unique to this page instance, so an
            // existing entry is reused across postbacks.
            if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session[sessionKey] != null)
                return (TrustedSendersMetaData)HttpContext.Current.Session[sessionKey];

            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // The new object is stored first and then read back, so later calls in the same
                // request get the same instance.
                HttpContext.Current.Session[sessionKey] = new TrustedSendersMetaData();
                return (TrustedSendersMetaData)HttpContext.Current.Session[sessionKey];
            }

            // With no session this is a fresh object that is not stored, so filter and sort set
            // through it are lost after the call.
            return new TrustedSendersMetaData();
        }

        #endregion

        #region Controls

        #region From Markup

        /// <summary>
        /// The main menu.
        /// </summary>
        protected MenuBar menuTrustedSenders;
        /// <summary>
        /// The new menu item.
        /// </summary>
        protected global::EvbeDex.Web.WebControls.MenuItem btnNew;
        /// <summary>
        /// The edit menu item.
        /// </summary>
        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
        /// <summary>
        /// The delete menu item.
        /// </summary>
        protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
        /// <summary>
        /// The context menu control.
        /// </summary>
        protected MenuContext contextMenuTrustedSenders;
        /// <summary>
        /// The search bar control.
        /// </summary>
        protected global::RenbeRix.UserControls.SearchBar SearchBar;
        /// <summary>
        /// The update panel control.
        /// </summary>
        protected global::System.Web.UI.UpdatePanel UP1;
        /// <summary>
        /// The context menu control.
        /// </summary>
        protected HyperContextMenu HyperContextMenu1;
        /// <summary>
        /// The grid control.
        /// </summary>
        protected global::EvbeDex.HyperControls.SuperHyperGrid HyperGrid1;
        /// <summary>
        /// The refresh link button.
        /// </summary>
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Flag indicating whether or not the domain is selected.
        /// </summary>
        private bool IsDomainLevel
        {
            get { return Request.QueryString["level"] == "domain"; }
        }

        /// <summary>
        /// The session key storing the page metadata.
        /// </summary>
        protected string SessionKey
        {
            get
            {
                // The key is kept in ViewState, so each open copy of the page gets its own session
                // entry and its own filter and sort.
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");

                return (string)ViewState["sessionKey"];
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            lnkRefresh.Click += lnkRefresh_Click;

            // This uses only the query string, not the rights check that sets
            // PageMetaData.DomainLevel.
            btnNew.ClientSideCommand = IsDomainLevel ? "NewItemDomain()" : "NewItemUser()";
            btnDelete.Click += DeleteButtonOnClick;

            HyperGrid1.GetUidsFunc = GetUidsFunc;
            HyperGrid1.SortChanged += HyperGrid1OnSortChanged;

            SearchBar.DoSearch += SearchBarOnDoSearch;
            SearchBar.ClearSearch += SearchBarOnClearSearch;
            
            base.OnInit(e);
        }

        /// <summary>
        /// Handles the Click event of the LnkRefresh control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Handles search bar clear.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event args.</param>
        private void SearchBarOnClearSearch(object sender, EventArgs eventArgs)
        {
            // The selection belonged to the previous result set, so it is cleared before the
            // filter changes.
            HyperGrid1.ClearInternalCheckedRows();
            PageMetaData.Filter = string.Empty;
            GenerateGrid();
        }

        /// <summary>
        /// Handles search bar search.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="searchBarDoSearchEventArgs">The event args.</param>
        private void SearchBarOnDoSearch(object sender, UserControls.SearchBarDoSearchEventArgs searchBarDoSearchEventArgs)
        {
            // Checks are cleared for the same reason as on clear: the new query shows a different
            // set of rows.
            HyperGrid1.ClearInternalCheckedRows();
            PageMetaData.Filter = searchBarDoSearchEventArgs.Query;
            GenerateGrid();
        }

        /// <summary>
        /// Handles grid sorting.
        /// </summary>
        /// <param name="sender">Grid.</param>
        /// <param name="args">Args.</param>
        private void HyperGrid1OnSortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // Only the sort string is stored; the filter and the checked rows are kept.
            PageMetaData.SortString = args.SortString;
            GenerateGrid();
        }

        /// <summary>
        /// The Page Load event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.TrustedSenders;
            PageMetaData.SkinPath = SkinPath;
            // Domain mode needs both the query string and impersonation or domain-admin rights;
            // otherwise the user's own list is loaded, saved and deleted from.
            PageMetaData.DomainLevel = IsDomainLevel && (Global.IsImpersonating || Global.CurrentUser.SecurityFlags.IsDomainAdmin);

            contextMenuTrustedSenders.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

            ((Inner)Master).RegisterSuperHyperGridService();
            
            if (!IsPostBack)
            {
                // Only the grid's sort string is set here. The stored SortString stays empty until
                // a sort change, so the first load uses the default ascending order.
                HyperGrid1.SortString = "Value";
                GenerateGrid();   
            }
        }

        /// <summary>
        /// Handles OnClick for the delete button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        private void DeleteButtonOnClick(object sender, EventArgs eventArgs)
        {
            List<string> selectedRowLookupPK = new List<string>();

            var metaData = GetTrustedSendersMetaData(SessionKey);
            int virtualCount;
            DateTime lastUpdate;
            var gridDataSource = GetGridDataSource(metaData, out virtualCount, out lastUpdate);

            List<string> uncheckedRows = new List<string>();

            // The list is reloaded with the current filter and sort, and only entries that are in
            // it and checked are kept. A checked ID that is no longer in the list is not deleted.
            foreach (EmailWhiteListEntry emailWhiteListEntry in gridDataSource)
            {
                //finding unchecked rows
                if (!HyperGrid1.CheckedRows.Contains(emailWhiteListEntry.ID))
                    uncheckedRows.Add(emailWhiteListEntry.ID);
            }

            //Removing Unchecked rows as they will remain
            foreach (string lookupPK in uncheckedRows)
                gridDataSource.RemoveAll(c => c.ID == lookupPK);

            uncheckedRows = null;

            foreach (EmailWhiteListEntry emailWhiteListEntry in gridDataSource)
            {
                selectedRowLookupPK.Add(emailWhiteListEntry.ID);
            }

            if (!metaData.DomainLevel)
            {
                UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // The IDs are removed from both lists, because the grid shows addresses and
                // domains together and gives no hint which list a row came from.
                settings.WhitelistDomains.RemoveAll(wle => selectedRowLookupPK.Contains(wle.ID));
                settings.WhitelistAddresses.RemoveAll(wle => selectedRowLookupPK.Contains(wle.ID));
                // The whole settings object is written back, so the removal is saved in a single
                // set call.
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, settings);

                // The log records who removed entries and where, but not which entries were
                // removed.
                AdministrativeLog.Instance.Log(string.Format("Trusted senders removed for user '{0}' on domain '{1}' by '{2}'", Global.CurrentUser.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Audit);
            }
            else
            {
                DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                settings.WhitelistDomains.RemoveAll(wle => selectedRowLookupPK.Contains(wle.ID));
                settings.WhitelistAddresses.RemoveAll(wle => selectedRowLookupPK.Contains(wle.ID));
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, settings);

                AdministrativeLog.Instance.Log(string.Format("Trusted senders removed for domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Audit);
            }

            // Checks are cleared after the delete so removed IDs are not still selected on the
            // next action.
            HyperGrid1.ClearInternalCheckedRows();
            GenerateGrid();
        }

        /// <summary>
        /// Gets the uids represented by this call. 
        /// </summary>
        /// <param name="start">Starting id if contiguous.</param>
        /// <param name="end">Ending id if contiguous.</param>
        /// <param name="all">Indicates if the generator should simply return all uids.</param>
        /// <returns>A list of uids.</returns>
        private List<string> GetUidsFunc(string start, string end, bool all)
        {
            List<string> dataUids = new List<string>();
            int virtualCount;
            DateTime lastUpdate;

            // Select-all takes IDs straight from the stored settings, addresses first and then
            // domains, with no filter or sort applied.
            if (all)
            {
                if (!GetTrustedSendersMetaData(SessionKey).DomainLevel)
                {
                    UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    dataUids.AddRange(settings.WhitelistAddresses.Select(ewl => ewl.ID));
                    dataUids.AddRange(settings.WhitelistDomains.Select(ewl => ewl.ID));
                }
                else
                {
                    DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                    dataUids.AddRange(settings.WhitelistAddresses.Select(ewl => ewl.ID));
                    dataUids.AddRange(settings.WhitelistDomains.Select(ewl => ewl.ID));
                }

                return dataUids;   
            }

            //else, get the entries between start and end.
            var metaData = GetTrustedSendersMetaData(SessionKey);
            var entryList = GetGridDataSource(metaData, out virtualCount, out lastUpdate);

            // Range selection works on the same sorted, filtered list the grid shows, so positions
            // match what the user sees.
            int startIndex = entryList.IndexOf(entryList.FirstOrDefault(ewl => ewl.ID == start));
            int endIndex = entryList.IndexOf(entryList.FirstOrDefault(ewl => ewl.ID == end));

            // The bounds are swapped so a range picked from bottom to top gives the same set. For
            // example, start at index 5 and end at index 2 yields indexes 2 to 5.
            if (startIndex > endIndex)
            {
                int tmp = endIndex;
                endIndex = startIndex;
                startIndex = tmp;
            }

            for (int pos = startIndex; pos <= endIndex; pos++)
            {
                dataUids.Add(entryList[pos].ID);
            }

            return dataUids;
        }

        /// <summary>
        /// Regenerates grid.
        /// </summary>
        private void GenerateGrid()
        {
            int virtualCount;
            DateTime lastUpdate;

            var metaData = GetTrustedSendersMetaData(SessionKey);
            var entryList = GetGridDataSource(metaData, out virtualCount, out lastUpdate);

            // NOTE: Don't forget to either remove the dirty key, or include it in the columns.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("ID", WebPath.VirtualAppPath + "Main/frmTrustedSender.aspx?id={0}" + (IsDomainLevel ? "&domain=true" : "")),
                new HGCheckBoxColumn("ID"),
                new HGDataColumn("Value", GlobalStrings.Value){ AutoSort = "Value" }
            };

            // Double-click opens the edit URL from the first column. The domain flag in that URL
            // also comes from the query string alone.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = entryList;
            // lastUpdate is DateTime.Now, so the dirty key is new on every rebuild.
            HyperGrid1.dirtyKey = lastUpdate.ToString();
            HyperGrid1.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
            // The web service uses this key to find this page's data source.
            HyperGrid1.WebServiceKey = "frmTrustedSenders";
            HyperGrid1.StartRow = 0;
            // TotalRows is the count after filtering, so paging matches the rows actually shown.
            HyperGrid1.TotalRows = virtualCount;
            HyperGrid1.DataBind();

            // The title shows the filtered count, not the total number of stored entries.
            SetSecondaryTitleToItemCount(entryList.Count);
        }

        /// <summary>
        /// Retrieves the grid data source.
        /// </summary>
        /// <param name="metaData">The metadata.</param>
        /// <param name="virtualCount">Virtual count.</param>
        /// <param name="lastUpdate">The time this data was last refreshed.</param>
        /// <returns>The data source.</returns>
        private static List<ZallaLio.Config.EmailWhiteListEntry> GetGridDataSource(TrustedSendersMetaData metaData, out int virtualCount, out DateTime lastUpdate)
        {
            List<EmailWhiteListEntry> whitelistAddresses, whitelistDomains;

            if (metaData.DomainLevel)
            {
                var settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                whitelistAddresses = settings.WhitelistAddresses;
                whitelistDomains = settings.WhitelistDomains;
            }
            else
            {
                var settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                whitelistAddresses = settings.WhitelistAddresses;
                whitelistDomains = settings.WhitelistDomains;
            }

            var entryList = new List<EmailWhiteListEntry>();

            // Addresses come before domains, which is the order kept when neither sort case
            // matches.
            entryList.AddRange(whitelistAddresses);
            entryList.AddRange(whitelistDomains);

            lastUpdate = DateTime.Now;
            // Before filtering this is the full count. It is replaced at the end if a filter
            // applies.
            virtualCount = entryList.Count;

            // NOTE: used to sort the list
            if (metaData.SortString.IsNullOrEmpty())
            {
                // With no stored sort, the list sorts by value in ascending order, so an unsorted
                // view still comes out the same each time.
                entryList = entryList.OrderBy(ew => ew.Value).ToList();
            }
            else
                // NOTE: Although there is one sortable column we use switch here because it is important that not sorting produces the same output every time.
                switch (metaData.SortString.ToLowerInvariant())
                {
                    // The match ignores case, since the sort string is lowercased first. Any other
                    // string leaves the list unsorted.
                    case "value asc":
                        entryList = entryList.OrderBy(ew => ew.Value).ToList();
                        break;
                    case "value desc":
                        entryList = entryList.OrderByDescending(ew => ew.Value).ToList();
                        break;
                }

            // NOTE: filter the page if that filter is supplied.
            var filter = metaData.Filter;

            if (filter.IsNullOrEmpty())
                return entryList;

            // The filter is wrapped in wildcards so it matches anywhere in the value. For example,
            // "abc" becomes "*abc*" and matches "xabcx".
            if (!filter.StartsWith("*"))
                filter = filter.Insert(0, "*");

            if (!filter.EndsWith("*"))
                filter += "*";

            WildCard wildCard = new WildCard(filter);
            var filteredEntryList = new List<EmailWhiteListEntry>();

            foreach (var entry in entryList)
            {
                var valueToCompare = entry.Value;

                // Match takes the value by ref, so a copy is passed to keep the entry itself
                // unchanged.
                if (wildCard.Match(ref valueToCompare))
                    filteredEntryList.Add(entry);
            }

            virtualCount = filteredEntryList.Count;
            return filteredEntryList;
        }

        #endregion
    }
}
