/*
 * Shows the current user's autocomplete addresses in a virtual-scrolling grid that can be
 * searched, sorted and deleted from. Search text, sort column and skin path live in a
 * KnownAddressesMetaData object in session state. Its session key is a GUID kept in view state, so
 * the static GetGridDataSource can find the same state from a key alone. Every event handler first
 * updates that state and then calls GenerateGrid, which rebuilds the columns and binds a window of
 * rows fetched through RemoteWrapper.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SmartAssembly.Attributes;
using ZallaLio.Config;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.Services;
using RenbeRix.UserControls;
using EvbeDex.Common.Text;

namespace RenbeRix.Main
{
	public class frmAutocomplete : CustomPage
    {
        /// <summary>
        /// Holds one page's search, sort and skin state in session; it is marked Serializable,
        /// which out-of-process session state requires.
        /// </summary>
        [Serializable, DoNotObfuscateType]
        public class KnownAddressesMetaData
        {
            public string SkinPath { get; set; }
            public string SearchQuery { get; set; }
            public string SortString { get; set; }
        }

        protected MenuBar menuAutoComplete;
        protected MenuItem btnDelete;
        protected MenuContext HyperContextMenu1;
        protected SearchBar SearchBar;
        protected System.Web.UI.UpdatePanel UP1;

        /// <summary>
        /// Each read fetches the object stored in session, so assigning its properties changes
        /// session state directly; without a session a fresh object is returned and assignments are
        /// lost.
        /// </summary>
        private KnownAddressesMetaData PageMetaData
        {
            get { return GetKnownAddressesMetaData(SessionKey); }
        }

        /// <summary>
        /// The key is created on first read and kept in view state, so postbacks reuse it while
        /// each fresh page load gets its own key; the "n" format gives 32 hex digits without
        /// hyphens.
        /// </summary>
        protected string SessionKey
        {
            get
            {
                if (ViewState["sessionKey"] == null)
                {
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                }
                return (string)ViewState["sessionKey"];
            }
        }

        protected SuperHyperGrid HyperGrid1;

        /// <summary>
        /// Handlers and grid callbacks are wired here, before Page_Load runs, so postback events
        /// find them attached.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            btnDelete.Click += DeleteButtonOnClick;
            HyperGrid1.GetUidsFunc = GetUidsFunc;
            HyperGrid1.SortChanged += HyperGrid1OnSortChanged;
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            SearchBar.DoSearch += SearchBarOnDoSearch;
            SearchBar.ClearSearch += SearchBarOnClearSearch;
        }

        /// <summary>
        /// Checked rows are cleared because they refer to the previous result set.
        /// </summary>
        private void SearchBarOnClearSearch(object sender, EventArgs eventArgs)
        {
            HyperGrid1.ClearInternalCheckedRows();
            PageMetaData.SearchQuery = string.Empty;
            GenerateGrid();
        }

        private void SearchBarOnDoSearch(object sender, SearchBarDoSearchEventArgs searchBarDoSearchEventArgs)
        {
            HyperGrid1.ClearInternalCheckedRows();
            PageMetaData.SearchQuery = searchBarDoSearchEventArgs.Query;
            GenerateGrid();
        }

        /// <summary>
        /// SkinPath is copied on every request, postbacks included; the default sort and the first
        /// data load happen only on the initial GET.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.AutoComplete;
            HyperContextMenu1.CreateContext(HyperGrid1, null, btnDelete);
            ((Inner)(Master)).RegisterSuperHyperGridService();

            PageMetaData.SkinPath = SkinPath;

            if (IsPostBack)
                return;

            // Grid and session state get the same sort so the grid header and the server query
            // agree.
            HyperGrid1.SortString = PageMetaData.SortString = "EmailAddress";

            GenerateGrid();
        }

        /// <summary>
        /// Passes the current search and sort so the returned ids follow the same filter and order
        /// the grid shows.
        /// </summary>
        private List<string> GetUidsFunc(string start, string end, bool all)
        {
            return RemoteWrapper.GetAcquaintanceIdsInRange(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, start, end, all, PageMetaData.SearchQuery, PageMetaData.SortString);
        }

        void HyperGrid1OnSortChanged(object sender, SuperHyperGrid.SortChangedEventArgs args)
        {
            PageMetaData.SortString = args.SortString;
            GenerateGrid();
        }

        private void GenerateGrid()
        {
            GenerateGrid(HyperGrid1, false, SessionKey);
        }

        /// <summary>
        /// Checked row keys are built by GenerateGrid as lowercase source, a pipe, then id, so
        /// "gal|123" splits into Source "gal" and ID "123".
        /// </summary>
        private void DeleteButtonOnClick(object sender, EventArgs eventArgs)
        {
            // each checked row is "source|id"
            var rows = HyperGrid1.CheckedRows.Select(row => new { row, split = row.Split('|') }).Select(a => new { ID = a.split[1], Source = a.split[0] }).ToList();

            // When any checked row comes from a global address list, a partial-failure message is
            // set before the delete call; the delete call and the cache invalidation run in both
            // branches.
            bool hasGlobalItem = rows.Any(p => p.Source.EqualsInvariant("global address list"));
            if (!hasGlobalItem)
            {
                hasGlobalItem = rows.Any(p => p.Source.EqualsInvariant("gal"));
            }

            if (hasGlobalItem)
            {
                ResultFailure = Strings.Main.frmAutocomplete.SomeItemsNotDeleted;
                RemoteWrapper.DeleteAcquaintances(Global.CurrentUser, Global.CurrentUser.UserName, Global.CurrentUser.Domain, rows.Select(r => r.ID).ToList());
                RenbeRix.HelperClasses.Users.UserCache.InvalidateAutoComplete(Global.CurrentUser);
            }
            else
            {
                RemoteWrapper.DeleteAcquaintances(Global.CurrentUser, Global.CurrentUser.UserName, Global.CurrentUser.Domain, rows.Select(r => r.ID).ToList());
                RenbeRix.HelperClasses.Users.UserCache.InvalidateAutoComplete(Global.CurrentUser);
            }

            // Selections are cleared before rebuilding so deleted rows do not stay checked.
            HyperGrid1.ClearInternalCheckedRows();
            GenerateGrid();
        }

        
        /// <summary>
        /// With isCallback set, only the columns, service endpoint and session key are configured
        /// and nothing is bound; otherwise a window of rows is loaded and bound now.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid superHyperGrid, bool isCallback, string sessionKey)
        {
            superHyperGrid.Columns = new List<HGDataColumn>
                                     {
                                         new HGCheckBoxColumn("ID"),
                                         new HGDataColumn("EmailAddress", GlobalStrings.EmailAddress)
                                         {
                                             AutoSort = "EmailAddress"
                                         },
                                         new HGDataColumn("DisplayAs", GlobalStrings.DisplayName)
                                         {
                                             AutoSort = "DisplayAs"
                                         },
                                         new HGDataColumn("Source", GlobalStrings.Source)
                                         {
                                             AutoSort = "Source"
                                         }
                                     };

            if (isCallback)
            {
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = "" + typeof(svcSuperHyperGrid) + ".GetData";
                superHyperGrid.StartRow = 0;
            }
            else
            {
                // Loads from 50 rows above to 75 rows below the visible row; for VisibleRow 30,
                // low is -20 and is clamped to 0, and high is 105.
                int low = superHyperGrid.VisibleRow - 50;
                int high = superHyperGrid.VisibleRow + 75;

                if (low < 0)
                {
                    low = 0;
                }

                int count;
                long lastUpdate;

                // The ID column joins the lowercased translated source and the id with a pipe,
                // which DeleteButtonOnClick splits back apart.
                var rtrn = from item in GetGridDataSource(sessionKey, out count, out lastUpdate, low, high)
                           select new { ID = item.Source.ToLowerInvariant() + "|" + item.ID, item.DisplayAs, item.EmailAddress, item.Source };

                superHyperGrid.DataSource = rtrn;
                // The last-update ticks serve as the dirty key, so a newer server timestamp yields
                // a different key.
                superHyperGrid.dirtyKey = lastUpdate.ToString();
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = "" + typeof(svcSuperHyperGrid) + ".GetData";
                superHyperGrid.WebServiceKey = "frmKnownAddresses";
                superHyperGrid.StartRow = low;
                // TotalRows is the adjusted virtual count, not the number of rows in this window.
                superHyperGrid.TotalRows = count;
                superHyperGrid.DataBind();
            }

            return superHyperGrid;
        }

        /// <summary>
        /// Fetches rows low to high under the session's search and sort, decodes display names,
        /// swaps source codes for localized labels and drops entries without an email address.
        /// </summary>
        public static List<BasicUserEmailDataWithSource> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
        {
            KnownAddressesMetaData metadata = GetKnownAddressesMetaData(sessionKey);
            var globalAddressListInfo = RemoteWrapper.GetAcquaintances(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, low, high, metadata.SearchQuery, metadata.SortString);

            var toRemove = new List<BasicUserEmailDataWithSource>();
            foreach (var gal in globalAddressListInfo.ResultList)
            {
                gal.DisplayAs = CommonTextConverter.FindAndDecodeWords(gal.DisplayAs);
                gal.Source = TranslateSource(gal.Source);

                if (gal.EmailAddress.IsNullOrEmpty())
                {
                    toRemove.Add(gal);
                }
            }

            // Entries are removed after the loop because removing from a List while enumerating it
            // throws.
            foreach (var galEntry in toRemove)
            {
                globalAddressListInfo.ResultList.Remove(galEntry);
            }

            lastUpdate = globalAddressListInfo.LastUpdate.Ticks;
            // The total is lowered only by rows dropped from this window; for TotalCount 200 with
            // 3 dropped, virtualCount is 197.
            virtualCount = globalAddressListInfo.TotalCount - toRemove.Count;

            return globalAddressListInfo.ResultList;
        }

        /// <summary>
        /// Matching ignores case, and any unrecognized code maps to the Unknown label.
        /// </summary>
        private static string TranslateSource(string source)
        {
            switch (source.ToLowerInvariant())
            {
                case "sentitem":
                    return GlobalStrings.SentItems;
                case "gal":
                    return GlobalStrings.GlobalAddressList;
                case "contact":
                    return GlobalStrings.Contacts;
                case "mailinglist":
                    return GlobalStrings.MailingList;
                case "alias":
                    return GlobalStrings.Alias;
                default:
                    return GlobalStrings.Unknown;
            }
        }

        /// <summary>
        /// Without a request or session, a new unsaved instance is returned; otherwise one is
        /// created and stored on first use under the key, and later calls return that same object.
        /// </summary>
        public static KnownAddressesMetaData GetKnownAddressesMetaData(string sessionKey)
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                return new KnownAddressesMetaData();
            }

            if (HttpContext.Current.Session[sessionKey] == null)
            {
                HttpContext.Current.Session[sessionKey] = new KnownAddressesMetaData();
            }

            return (KnownAddressesMetaData)HttpContext.Current.Session[sessionKey];
        }
    }
}
