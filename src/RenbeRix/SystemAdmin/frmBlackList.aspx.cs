/*
 * Serves the system blacklist admin page, which lists blacklisted IP addresses in a SuperHyperGrid
 * with a Yes/No column for each protocol. The remote IP access list is cached in a static field
 * and wrapped in GridIPAccess rows. PerformSearch filters and sorts those rows using per-page
 * search and sort settings stored in session under a ViewState GUID. GetGridDataSource slices out
 * one window of rows for the first render, for ajax callbacks and for GetUids. Deleting rewrites
 * each service's IP access data without the checked addresses, then clears the cache and rebinds.
 */
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;

namespace RenbeRix.SystemAdmin
{
    public class frmBlackList : CustomPage
    {
        #region Subclasses ...

        /// <summary>
        /// Per-page grid state kept in session, so the search and sort survive postbacks and are
        /// seen by the static callback path through the same session key.
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType]
        public class BlacklistMetaData
        {
            public string SkinPath { get; set; }
            public string SearchString { get; set; }
            public string SortString { get; set; }
        }

        /// <summary>
        /// Read-only grid row over one IPAccessItem, exposing display strings for the grid columns
        /// and for dynamic sorting.
        /// </summary>
        public class GridIPAccess
        {
            private readonly IPAccessItem _ipAccessObj;

            /// <summary>
            /// Cosntructor, setup the underlying objects we are using
            /// </summary>
            /// <param name="item"></param>
            public GridIPAccess(IPAccessItem item)
            {
                _ipAccessObj = item;
            }

            public string IP
            {
                get { return _ipAccessObj.IP; }
            }

            /// <summary>
            /// Fills the {0} of the edit link in the grid's first column, so the raw IP is not
            /// placed in the query string.
            /// </summary>
            public string IpBase64Enc
            {
                get { return ToBase64String(_ipAccessObj.IP); }
            }

            public string Pop
            {
                // A flag is shown as Yes only when its bit is set in ProtocolMask; for a mask
                // holding Smtp and Imap, Pop gives No and Smtp gives Yes. Sorting on these columns
                // compares the Yes/No text.
                get { return (int)(_ipAccessObj.ProtocolMask & ProtocolType.Pop3) == (int)ProtocolType.Pop3 ? GlobalStrings.Yes : GlobalStrings.No; }
            }

            public string Imap
            {
                get { return (int)(_ipAccessObj.ProtocolMask & ProtocolType.Imap) == (int)ProtocolType.Imap ? GlobalStrings.Yes : GlobalStrings.No; }
            }

            public string Xmpp
            {
                get { return (int)(_ipAccessObj.ProtocolMask & ProtocolType.Xmpp) == (int)ProtocolType.Xmpp ? GlobalStrings.Yes : GlobalStrings.No; }
            }

            public string Smtp
            {
                get { return (int)(_ipAccessObj.ProtocolMask & ProtocolType.Smtp) == (int)ProtocolType.Smtp ? GlobalStrings.Yes : GlobalStrings.No; }
            }

            public String Description
            {
                get { return _ipAccessObj.Description ?? ""; }
            }
        }

        #endregion

        /// <summary>
        /// Static, so one cached list is shared by every request and session in the process until a
        /// page sets it back to null.
        /// </summary>
        private static List<IPAccessItem> _blacklistIPs;

        protected MenuBar menuBlacklist;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextBlackList;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected SuperHyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        #region Properties ...

        /// <summary>
        /// Gets the page metadata
        /// </summary>
        private BlacklistMetaData PageMetaData
        {
            get { return GetUserMetaData(SessionKey); }
        }

        /// <summary>
        /// The key to the context.session variable that holds the metadata
        /// </summary>
        protected string SessionKey
        {
            get
            {
                // A fresh GUID is made on the first request and kept in ViewState, so each open
                // page keeps its own session slot across postbacks, and two tabs do not share
                // search or sort.
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                return (string)ViewState["sessionKey"];
            }
        }

        /// <summary>
        /// Get user metadata
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static BlacklistMetaData GetUserMetaData(string sessionKey)
        {
            // With no HttpContext or session, a default object is returned but not stored, so any
            // changes made to it are lost.
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
                return new BlacklistMetaData { SortString = "IP" };
            // The default is created once per key, with sorting by IP.
            if (HttpContext.Current.Session[sessionKey] == null)
                HttpContext.Current.Session[sessionKey] = new BlacklistMetaData { SortString = "IP" };
            return (BlacklistMetaData)HttpContext.Current.Session[sessionKey];
        }

        /// <summary>
        /// Gets the IP Access blacklist collection, loads the first time only
        /// </summary>
        public static List<IPAccessItem> BlackListIPs
        {
            get
            {
                // Loaded on first use only; later reads reuse the list until Load, Refresh or
                // Delete resets the field.
                if (_blacklistIPs == null)
                    _blacklistIPs = RemoteWrapper.GetIpAccessList(Global.CurrentUser, false);
                return _blacklistIPs;
            }
        }

        #endregion

        /// <summary>
        /// OnInit, wire up delegates and events
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            Load += frmBlackList_Load;
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;
            // The grid calls GetUids when it needs the keys of a range or of all rows, for example
            // on range or select-all checking.
            HyperGrid1.GetUidsFunc = GetUids;
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;

            base.OnInit(e);
        }

        #region Sorting

        /// <summary>
        /// Occurs if sorting is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The sort goes into session metadata before rebinding, so later ajax callbacks that
            // read the same key sort the same way.
            PageMetaData.SortString = args.SortString;
            GenerateGrid();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Occurs when the page loads
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmBlackList_Load(object sender, EventArgs e)
        {
            (Master as Inner).RegisterSuperHyperGridService();
            Title = GlobalStrings.Blacklist;

            // The context menu is rebuilt on every request, postbacks included, so Edit and Delete
            // stay attached to the grid.
            contextBlackList.CreateContext(HyperGrid1, new object[] { btnEdit, btnDelete });

            if (!IsPostBack)
            {
                // A first visit drops the cached list so the grid shows current remote data rather
                // than a copy loaded by an earlier request.
                _blacklistIPs = null;

                // A null search string is set to empty; an empty string is contained in every IP,
                // so all rows are shown.
                if (PageMetaData.SearchString == null)
                    PageMetaData.SearchString = "";
                GenerateGrid();
                PageMetaData.SkinPath = SkinImages;
            }
        }

        /// <summary>
        /// Generates the grid
        /// </summary>
        private void GenerateGrid()
        {
            GenerateGrid(HyperGrid1, false, SessionKey);
            // The count comes from the whole cached list, not the filtered rows.
            SetSecondaryTitleToItemCount(BlackListIPs.Count);
        }

        /// <summary>
        /// Occurs when the refresh link is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            // Clearing the cache makes BlackListIPs fetch the list again on the rebind below.
            _blacklistIPs = null;
            GenerateGrid();
        }

        /// <summary>
        /// Occurs when the delete menu item is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Each service type holds its own IP access data, so removal runs once per type, each
            // with its own remote read and, if changed, a write.
            RemoveBlacklist(HyperGrid1.CheckedRows, ServiceType.Smtp);
            RemoveBlacklist(HyperGrid1.CheckedRows, ServiceType.Pop);
            RemoveBlacklist(HyperGrid1.CheckedRows, ServiceType.Imap);
            RemoveBlacklist(HyperGrid1.CheckedRows, ServiceType.XMPP);
            HyperGrid1.ClearInternalCheckedRows();
            // Reset after the removals so the rebind reloads the list without the deleted entries.
            _blacklistIPs = null;

            GenerateGrid();
            AdministrativeLog.Instance.Log(string.Format("System black list item(s) deleted by '{0}'", Global.CurrentAdmin), LogLevels.Warning);
        }
        #endregion

        #region Data Manipulation ...
        /// <summary>
        /// Remove all items in the given list from the blacklist.  Saves changes to ZallaLio
        /// </summary>
        /// <param name="items">the list of items to remove</param>
        private void RemoveBlacklist(List<string> items, ServiceType st)
        {
            IPAccessData[] all = RemoteWrapper.GetIpAccess(Global.CurrentUser, st);
            // Whitelist entries are always kept; blacklist entries are dropped when their address
            // is among the checked IPs. With five entries, two of them checked blacklist rows,
            // three are saved; if nothing matched, lengths are equal and no write happens.
            IPAccessData[] list = all.Where(item => item.DataType == IPAccessDataType.WhiteList || !items.Contains(item.Address)).ToArray();

            // save if changed
            if (list.Length != all.Length)
                RemoteWrapper.SetIpAccess(Global.CurrentUser, list, st);
        }
        #endregion

        #region SuperHyperGrid ...

        /// <summary>
        /// Gets the datagrid
        /// </summary>
        /// <param name="hyperGrid1"></param>
        /// <param name="isCallback"></param>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
        {
            BlacklistMetaData pageMetaData = GetUserMetaData(sessionKey);

            // Guards against an empty sort, which dynamic OrderBy could not parse.
            if (pageMetaData.SortString.IsNullOrEmpty())
                pageMetaData.SortString = "IP";
            hyperGrid1.SortString = pageMetaData.SortString;

            // columns ...
            hyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("IpBase64Enc", WebPath.VirtualAppPath + "SystemAdmin/frmBlackListAdd.aspx?edit=blacklist&item={0}"),
                new HGCheckBoxColumn("IP"),
                new HGDataColumn("IP", GlobalStrings.IPAddress) { AutoSort = "IP" },
                new HGDataColumn("Smtp", GlobalStrings.SMTP) { AutoSort = "Smtp" },
                new HGDataColumn("Pop", GlobalStrings.POP) { AutoSort = "Pop" },
                new HGDataColumn("Imap", GlobalStrings.IMAP) { AutoSort = "Imap" },
                new HGDataColumn("Xmpp", GlobalStrings.XMPP) { AutoSort = "Xmpp" },
                new HGDataColumn("Description", GlobalStrings.Description) { AutoSort = "Description" },
            };
            // The cast relies on the URL column staying first in the list above.
            hyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)hyperGrid1.Columns[0];

            // A callback only sets the web service details and start row; rows are then fetched by
            // the service through GetGridDataSource with the same session key.
            if (isCallback)
            {
                // setup info for ajax callback from the aspx side.
                // this is setup when the page first renders the grid
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                hyperGrid1.StartRow = 0;
            }
            else
            {
                // this is a new page request so bind the data

                int low = hyperGrid1.VisibleRow - 50;
                // The window spans 50 rows before and 75 after the visible row: VisibleRow 200
                // gives rows 150 to 274; VisibleRow 20 gives low -30, clamped to 0 below, high 95.
                int high = hyperGrid1.VisibleRow + 75;

                if (low < 0) low = 0;
                int virtualCount;
                long dirtyKey;
                // virtualCount is the full filtered count, so the grid can size itself for rows it
                // has not loaded.
                List<GridIPAccess> data = GetGridDataSource(sessionKey, out virtualCount, out dirtyKey, low, high);

                hyperGrid1.DataSource = data;
                // The dirty key is the filtered row count, as computed in GetGridDataSource.
                hyperGrid1.dirtyKey = dirtyKey.ToString();

                // bind data
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                hyperGrid1.WebServiceKey = "frmBlackList";
                hyperGrid1.StartRow = low;
                hyperGrid1.TotalRows = virtualCount;
                hyperGrid1.DataBind();
            }
            return hyperGrid1;
        }

        /// <summary>
        /// Callback from super hyper grid for uids
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="all"></param>
        /// <returns></returns>
        private List<string> GetUids(string start, string end, bool all)
        {
            int unused;
            long unused2;
            // Runs the full search with the current filter and sort, so the IP order matches what
            // the grid shows.
            var allIps = GetGridDataSource(SessionKey, out unused, out unused2, 0, int.MaxValue).Select(n => n.IP).ToList();
            if (all)
                return allIps;

            // start and end are IP values, and the range is taken between their positions in the
            // sorted list.
            var first = allIps.IndexOf(start);
            var last = allIps.IndexOf(end);
            // An empty list comes back when either IP is no longer present or the two are in
            // reverse order.
            if (first == -1 || last == -1 || first > last)
                return new List<string>();
            // Inclusive range: for [a,b,c,d], start b and end d give first 1, last 3, count 3, so
            // b, c, d.
            return allIps.GetRange(first, last - first + 1);
        }

        /// <summary>
        /// Lower level function used by ajax grid and non ajax grid to get the current grid data source
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="virtualCount"></param>
        /// <param name="lastUpdate"></param>
        /// <param name="low"></param>
        /// <param name="high"></param>
        /// <returns></returns>
        public static List<GridIPAccess> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
        {
            List<GridIPAccess> objs = PerformSearch(GetUserMetaData(sessionKey));

            virtualCount = objs.Count;
            // Either branch yields objs.Count, so this is the row count, 0 when empty.
            lastUpdate = objs.Count == 0 ? 0 : objs.Count;

            // Returns rows low up to high-1; a window past the end gives an empty list.
            return objs.Skip(low).Take(high - low).ToList();
        }

        /// <summary>
        /// Performs the actual data filtering using metadata
        /// </summary>
        /// <param name="pageMetaData"></param>
        /// <returns></returns>
        private static List<GridIPAccess> PerformSearch(BlacklistMetaData pageMetaData)
        {
            // Only the search string is lowered; Contains on the IP is case-sensitive ordinal
            // matching.
            String searchLower = (pageMetaData.SearchString ?? "").ToLowerInvariant();
            // OrderBy here is the System.Linq.Dynamic.Core string overload, which resolves the
            // sort text (for example IP) to GridIPAccess properties at run time.
            return BlackListIPs.Where(item => item.IP.Contains(searchLower))
                               .Select(item => new GridIPAccess(item))
                               .AsQueryable()
                               .OrderBy(pageMetaData.SortString)
                               .ToList();
        }

        #endregion
    }
}
