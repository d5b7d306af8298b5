/*
 * Lists users whose passwords break the password policy in a sortable, searchable grid, and lets
 * an administrator export them to CSV or pick some to email. Grid rows come from a remote call,
 * are mapped to PolicyComplianceGridItem, optionally sorted, and held in a
 * PasswordPolicyComplianceMetaData object cached under "ppc" plus a GUID kept in view state.
 * Search and sort handlers store their string in that metadata and empty its item list, which
 * makes GetGridItems fetch again on the next bind. Paging, range selection and export all read the
 * same cached list, and the chosen addresses reach the email popup through a shared session entry.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using Newtonsoft.Json;
using ZallaLio.Common.Config.Security;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Security;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.SystemAdmin
{
    /// <summary> Level 2 password policy compliance page </summary>
    public partial class frmPasswordPolicyCompliance : CustomPage
    {
        #region Member Variables
        /// <summary> Global Settings </summary>
        private GlobalMailSettingsData _globalSettings;
        #endregion

        #region Properties
        /// <summary> Global Settings </summary>
        private GlobalMailSettingsData GlobalSettings
        {
            // Fetched from the remote service on first use and reused for the rest of this page
            // instance.
            get
            {
                if (_globalSettings == null)
                    _globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                return _globalSettings;
            }
        }

        /// <summary> List of email addresses</summary>
        public List<string> EmailAddressList
        {
            get
            {
                // The email popup page reads this same session key, so this list is how checked
                // rows reach it; a missing entry is replaced with an empty list, so the getter
                // returns a list rather than null when nothing is stored.
                if (Session["frmPasswordPolicyCompliance_EmailAddressList"] == null)
                {
                    Session["frmPasswordPolicyCompliance_EmailAddressList"] = new List<string>();
                }
                return Session["frmPasswordPolicyCompliance_EmailAddressList"] as List<string>;
            }
            set { Session["frmPasswordPolicyCompliance_EmailAddressList"] = value; }
        }

        /// <summary> Session key for the current grid session </summary>
        protected string SessionKey
        {
            get
            {
                // A 32-digit GUID made on the first request and kept in view state, so postbacks
                // of the same page reuse one cache entry while a freshly opened page gets its own.
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                return (string)ViewState["sessionKey"];
            }
        }

        /// <summary> MetaData being used for this current page. </summary>
        private PasswordPolicyComplianceMetaData PageMetaData
        {
            get
            {
                // Looked up in the cache on every access, so once the ten-minute entry lapses a
                // new empty metadata object is made and the earlier search and sort strings are
                // gone.
                return GetPasswordPolicyGridMetadata(SessionKey);
            }
        }
        #endregion

        #region Member Functions

        #region Page Events
        protected override void OnInit(EventArgs e)
        {
            lnkRefresh.Click += lnkRefresh_Click;
            btnSendEmail.Click += SendEmailIcon_Click;

            btnExportCSV.Click += btnExportCSV_Click;
            contextMenuPassword.CreateContext(HyperGrid1, new object[] { btnSendEmail });

            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            // The grid calls back into the page for row identifiers when a range or all rows are
            // selected.
            HyperGrid1.GetUidsFunc = GetUidsFunc;

            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;

            base.OnInit(e);
        }

        /// <summary>
        /// Returns identifiers over the cached item list: all of them when all is true, otherwise
        /// those after start up to and including end. With identifiers a, b, c, d, start b and end
        /// d, the first loop stops at index 1, the second adds c and then d and stops, so the
        /// result is c, d; start itself is never added. When start is not found, the result is
        /// empty.
        /// </summary>
        private List<string> GetUidsFunc(string start, string end, bool all)
        {
            List<PolicyComplianceGridItem> items = GetGridItems(SessionKey);
            if(all)
            {
                return items.Select(item => item.Identifier).ToList();
            }

            List<string> ids = new List<string>();

            int startIndex = 0;
            while (startIndex < items.Count && !items[startIndex].Identifier.EqualsInvariant(start)) { startIndex++; }
            if (startIndex < items.Count)
            {
                while (startIndex + 1 < items.Count && !items[startIndex].Identifier.EqualsInvariant(end))
                {
                    startIndex++;
                    ids.Add(items[startIndex].Identifier);
                }
                // An end that is absent or above start selects nothing.
                if (!items[startIndex].Identifier.EqualsInvariant(end))
                    ids.Clear();
            }

            return ids;
        }

        /// <summary> Page load </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.PasswordPolicyCompliance;

            // Registers the grid web service on every request, postbacks included, because it runs
            // before the postback return.
            if(this.Master != null)
            {
                (Master as EvbeDex.MasterPages.V5.Inner).RegisterSuperHyperGridService();
            }
            
            // Only the first load stores the skin path and binds the grid; postbacks rely on the
            // event handlers below to rebind.
            if (IsPostBack)
                return;

            PageMetaData.SkinPath = this.SkinImages;

            BindGrid();

            ShowGridFooter = true;
        }
        #endregion

        #region grid and button binding
        /// <summary> Binds the grid with an updated values </summary>
        private void BindGrid()
        {
            // Builds the grid with data (isCallback false), then shows the total number of cached
            // items in the secondary title.
            GenerateGrid(HyperGrid1, false, SessionKey);
            this.SetSecondaryTitleToItemCount(PageMetaData.GridItems.Count);
        }

        /// <summary> User has sorted the grid </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void HyperGrid1_SortChanged(object sender, SuperHyperGrid.SortChangedEventArgs args)
        {
            // Storing the new sort and emptying the cached items makes GetGridItems fetch and sort
            // again during BindGrid.
            PageMetaData.SortString = args.SortString;
            PageMetaData.GridItems.Clear();

            BindGrid();
        }

        /// <summary> Refresh the grid </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            BindGrid();
        }

        /// <summary> Use has clicked the send email icon button </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SendEmailIcon_Click(object sender, EventArgs e)
        {
            var rows = HyperGrid1.CheckedRows;

            // With nothing checked there is no one to email, so the grid is only rebound.
            if (rows == null || rows.Count == 0)
            {
                BindGrid();
                return;
            }

            // Checked rows hold the Identifier column, which GetGridItems fills with each user's
            // email, so this stores addresses for the popup page to read from session.
            EmailAddressList = HyperGrid1.CheckedRows;
            var path = VPath + "SystemAdmin/frmPasswordPolicyComplianceEmail.aspx?popup=true";
            // Queues client script that opens the email page as a popup when this response loads
            // in the browser.
            ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}',675,450,UpdateGrid);", path), true);

            BindGrid();
        }

        /// <summary> User clicked search button </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            // Checked rows are cleared because they may name users absent from the new results;
            // the trimmed text becomes the remote search filter once the item list is emptied.
            HyperGrid1.ClearInternalCheckedRows();
            PageMetaData.SearchString = SearchBar.TextBox.Text.Trim();
            PageMetaData.GridItems.Clear();
            BindGrid();
        }

        /// <summary> user clicked clear button </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            HyperGrid1.ClearInternalCheckedRows();
            // Empties the search box and the stored filter in one assignment, so the next fetch
            // passes an empty search string.
            PageMetaData.SearchString = SearchBar.TextBox.Text = string.Empty;
            PageMetaData.GridItems.Clear();
            BindGrid();
        }

        private void btnExportCSV_Click(object sender, EventArgs e)
        {
            var sb = new StringBuilder();
            // Header row; each data row below has the same four quoted fields, with the violation
            // count last.
            sb.AppendLine(string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\"",
                    GlobalStrings.User,
                    GlobalStrings.Domain,
                    GlobalStrings.Name,
                    GlobalStrings.Violations
                )
            );

            List<PolicyComplianceGridItem> items = GetGridItems(SessionKey);
            if(items != null)
            {
                var checkedUsers = HyperGrid1.CheckedRows;
                List<PolicyComplianceGridItem> uuci = null;
                // With no rows checked the whole cached list is exported; otherwise only the
                // checked users, kept in cached order.
                if(checkedUsers.Count == 0)
                {
                    uuci = new List<PolicyComplianceGridItem>(items);
                }
                else
                {
                    uuci = items.Where(p => checkedUsers.Contains(p.Identifier)).ToList();
                }

                foreach (var x in uuci)
                {
                    string line = string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\"",
                        x.Username,
                        x.Domain,
                        x.DisplayName,
                        x.RequirementFlagCount
                    );
                    sb.AppendLine(line);
                }
                ExportCSV(sb);
            }
        }

        private void ExportCSV(StringBuilder sb)
        {
            var downloader = new RenbeRix.HelperClasses.Files.BrowserDownload(Context);
            // Any exception while sending the download is logged and not rethrown, so the request
            // carries on.
            try
            {
                downloader.BrowserSaveAsCsv("compliancy", sb);
            }
            catch (Exception ex)
            {
                HelperClasses.Misc.Utility.LogError(ex, "Could not send csv to the browser.");
            }
        }


        #endregion

        #endregion

        #region Class Methods
        /// <summary>
        /// Tries to get metadata from cache, otherwise creates new and adds it to cache.
        /// </summary>
        /// <returns>MetaData being used for this current page</returns>
        public static PasswordPolicyComplianceMetaData GetPasswordPolicyGridMetadata(string sessionKey)
        {
            // Metadata lives in UserCache under "ppc" plus the page key; a miss creates an empty
            // object, caches it for ten minutes and returns it, so callers always get a non-null
            // object.
            PasswordPolicyComplianceMetaData md = UserCache.GetCachedItem("ppc" + sessionKey) as PasswordPolicyComplianceMetaData;
            if (md != null)
                return md;

            md = new PasswordPolicyComplianceMetaData();
            UserCache.CacheItem("ppc" + sessionKey, md, 10.Minutes());
            return md;
        }


        /// <summary> Generates the grid </summary>
        /// <param name="superHyperGrid"></param>
        /// <param name="isCallback"></param>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid superHyperGrid, bool isCallback, string sessionKey)
        {
            // Username is the grid's default sort when none is set; this does not change the sort
            // string stored in the page metadata.
            if (string.IsNullOrEmpty(superHyperGrid.SortString))
                superHyperGrid.SortString = "Username";

            superHyperGrid.Columns = new List<HGDataColumn>();
            superHyperGrid.Columns.Add(new HGCheckBoxColumn("Identifier"));
            superHyperGrid.Columns.Add(new HGDataColumn("Username", GlobalStrings.User) { AutoSort = "Username" });
            superHyperGrid.Columns.Add(new HGDataColumn("Domain", GlobalStrings.Domain) { AutoSort = "Domain" });
            superHyperGrid.Columns.Add(new HGDataColumn("DisplayName", GlobalStrings.Name) { AutoSort = "DisplayName" });
            superHyperGrid.Columns.Add(new HGNumberColumn("RequirementFlagCount", GlobalStrings.Violations) { AutoSort = "RequirementFlagCount" });
            // The auto-block status column appears only when outgoing SMTP auto-blocking is
            // enabled in the global password settings, which are read from the remote service on
            // each call.
            if(RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).PasswordSettings.enableAutoblockOutgoingSmtp)
            {
                superHyperGrid.Columns.Add(new HGDataColumn("AutoBlockStatus", GlobalStrings.AutoBlockSmtpStatus) { AutoSort = "AutoBlockStatus" });
            }

            // In callback mode only the session key, web service and start row are set; no data is
            // fetched or bound here.
            if (isCallback)
            {
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
                superHyperGrid.StartRow = 0;
            }
            else
            {
                // Binds a window of 50 rows before the visible row and 75 after. With VisibleRow
                // 200 that is rows 150 to 275 (125 items); with VisibleRow 30 the start of -20 is
                // clamped to 0, giving 105 items.
                int startIndex = superHyperGrid.VisibleRow - 50;
                int endIndex = superHyperGrid.VisibleRow + 75;

                if (startIndex < 0)
                    startIndex = 0;

                long virtualCount, lastUpdate;
                List<PolicyComplianceGridItem> emailAddresses = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startIndex, endIndex);

                superHyperGrid.DataSource = emailAddresses;
                // GetGridDataSource always returns lastUpdate 0, so dirtyKey is "0".
                superHyperGrid.dirtyKey = lastUpdate.ToString();
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
                superHyperGrid.WebServiceKey = "frmPasswordPolicyCompliance";
                superHyperGrid.StartRow = startIndex;
                // TotalRows carries the full cached count while DataSource holds only the window.
                superHyperGrid.TotalRows = (int)virtualCount;
                superHyperGrid.DataBind();
            }

            return superHyperGrid;
        }

        /// <summary> Fetches a page of data from the list of users out of compliance </summary>
        /// <param name="virtualCount">returns the count of the last unfiltered data source</param>
        /// <param name="lastUpdate">time the cache was last updated</param>
        /// <param name="startRow">starting row in the grid that is being displayed</param>
        /// <param name="endRow">ending row in the grid that is being displayed</param>
        /// <returns>data source with just the data that is about to be displayed</returns>
        public static List<PolicyComplianceGridItem> GetGridDataSource(string sessionKey, out long virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            List<PolicyComplianceGridItem> finalSorted = GetGridItems(sessionKey);

            // virtualCount is the size of the cached list after the remote search filter; Skip and
            // Take return fewer items, or none, when the window runs past the end.
            lastUpdate = 0;
            virtualCount = finalSorted.Count;
            return finalSorted.Skip(startRow).Take(endRow - startRow).ToList();
        }

        private static string GetAutoBlockStatusText(string autoBlockStatus)
        {
            // Maps the two known status codes to localized text and passes any other value through
            // unchanged.
            switch(autoBlockStatus)
            {
                case "NA":
                    return GlobalStrings.NA;
                case "Blocked":
                    return GlobalStrings.Blocked;
                default:
                    return autoBlockStatus;
            }
        }

        private static List<PolicyComplianceGridItem> GetGridItems(string sessionKey)
        {
            PasswordPolicyComplianceMetaData md = GetPasswordPolicyGridMetadata(sessionKey);
            // An empty list counts as not loaded, so a search with no matches calls the remote
            // service again on every request.
            if (md.GridItems.Count > 0)
                return md.GridItems;

            //if it is not in the cache, get a collection of users out of compliance
            try
            {
                // Identifier is the user's email, and DisplayName falls back to Username when the
                // display name is null or empty.
                IEnumerable<PolicyComplianceGridItem> users = RemoteWrapper.GetUsersOutOfPasswordCompliance(Global.CurrentUser, md.SearchString).Select(u => new PolicyComplianceGridItem
                                                                                                                                                            {
                                                                                                                                                                Identifier = u.Email,
                                                                                                                                                                DisplayName = string.IsNullOrEmpty(u.DisplayName) ? u.Username : u.DisplayName,
                                                                                                                                                                Username = u.Username,
                                                                                                                                                                Domain = u.Domain,
                                                                                                                                                                RequirementFlags = u.RequirementFlags,
                                                                                                                                                                AutoBlockStatus = GetAutoBlockStatusText(u.AutoBlockSmtpStatus)
                                                                                                                                                            });

                if (md.SortString.HasValue())
                {
                    // The stored sort string is applied as a Dynamic LINQ OrderBy expression over
                    // the mapped items, such as "Username" or "RequirementFlagCount".
                    users = users.AsQueryable().OrderBy(md.SortString);
                }

                // The query runs here; if the remote call, mapping or sort throws, the exception
                // is dropped and the cached list keeps its previous, empty contents.
                md.GridItems = users.ToList();
            }
            catch { }

            return md.GridItems;
        }
        #endregion

        #region Classes
        /// <summary> holds grid items, search and sort strings, and skin path for current users/session </summary>
        [SmartAssembly.Attributes.DoNotObfuscateType]
        public class PasswordPolicyComplianceMetaData
        {
            public PasswordPolicyComplianceMetaData()
            {
                // Starts with an empty list so callers can read Count without a null check, and an
                // empty list is what GetGridItems treats as not yet loaded.
                GridItems = new List<PolicyComplianceGridItem>();
            }
            public List<PolicyComplianceGridItem> GridItems { get; set; }

            public int FilterListID { get; set; }
            public string SkinPath { get; set; }

            public string SearchString { get; set; }
            public string SortString { get; set; }
        }

        [SmartAssembly.Attributes.DoNotObfuscateType]
        public class PolicyComplianceGridItem
        {
            public string DisplayName { get; set; }
            public string Identifier { get; set; }
            public string Username { get; set; }
            public string Domain { get; set; }
            public PasswordRequirementFlags RequirementFlags { get; set; }
            public string AutoBlockStatus { get; set; }

            /// <summary>
            /// Counts how many of nine requirement flags are set; for example, flags holding
            /// MinEightCharacters and ContainsUpperCharacter give 2. This count fills the
            /// Violations column and the CSV.
            /// </summary>
            public int RequirementFlagCount
            {
                get
                {
                    int count = 0;
                    if ((RequirementFlags & PasswordRequirementFlags.CannotContainUsername) == PasswordRequirementFlags.CannotContainUsername)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.MinEightCharacters) == PasswordRequirementFlags.MinEightCharacters)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.NoCommonWords) == PasswordRequirementFlags.NoCommonWords)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.ContainsUpperCharacter) == PasswordRequirementFlags.ContainsUpperCharacter)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.ContainsLowerCharacter) == PasswordRequirementFlags.ContainsLowerCharacter)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.ContainsNumberCharacter) == PasswordRequirementFlags.ContainsNumberCharacter)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.ContainsOtherCharacters) == PasswordRequirementFlags.ContainsOtherCharacters)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.TooDangerousToUse) == PasswordRequirementFlags.TooDangerousToUse)
                        count++;
                    if ((RequirementFlags & PasswordRequirementFlags.CannotContainDomain) == PasswordRequirementFlags.CannotContainDomain)
                        count++;

                    return count;
                }
            }
        }
        #endregion
    }
}
