using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;
using ZallaLio.Config;
using System.Collections.Generic;
using System.Linq;
using RenbeRix.HelperClasses;
using EvbeDex.Web;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Lists the addresses that may skip SMTP authentication and deletes the checked ones. Sort
    /// state lives in session, under a key kept in view state, so it survives postbacks.
    /// </summary>
    public class frmSmtpAuthBypass : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuSmtpAuth;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuContext contextSmtpAuth;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        /// <summary>
        /// Gets the page's meta data
        /// </summary>
        private SmtpAuthMetaData PageMetaData
        {
            // Goes to the session on every read, so a sort set in one handler is still there for
            // the next request of the same page instance.
            get { return GetUserMetaData(this.SessionKey); }
        }

        /// <summary>
        /// Gets the session key
        /// </summary>
        protected string SessionKey
        {
            // The key is made once per page instance and carried in view state, so two open tabs
            // of this page keep separate sort settings.
            get
            {
                if (this.ViewState["sessionKey"] == null)
                    this.ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                return (string)this.ViewState["sessionKey"];
            }
        }

        /// <summary>Gets the meta data for the page</summary>
        /// <param name="sessionKey">Session key for the page</param>
        /// <returns>The meta data for the page</returns>
        public static SmtpAuthMetaData GetUserMetaData(string sessionKey)
        {
            // With no HTTP context or session, a fresh object is returned each call and any change
            // to it is lost.
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
                return new SmtpAuthMetaData();
            if (HttpContext.Current.Session[sessionKey] == null)
            {
                HttpContext.Current.Session[sessionKey] = new SmtpAuthMetaData();
            }
            // If the session slot holds an object of another type, this returns null and
            // PageMetaData callers will throw.
            return HttpContext.Current.Session[sessionKey] as SmtpAuthMetaData;
        }

        /// <summary>Performs customized initialization of the page</summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            Load += this.frmSmtpAuthBypass_Load;
            this.btnDelete.Click += this.btnDelete_Click;
            this.HyperGrid1.SortChanged += this.HyperGrid1_SortChanged;

            this.lnkRefresh.Click += lnkRefresh_Click;
            base.OnInit(e);
        }
        /// <summary>
        /// Changes sorting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HyperGrid1_SortChanged(object sender, EvbeDex.HyperControls.HyperGrid.SortChangedEventArgs args)
        {
            // The sort string is stored before reloading because LoadList reads it back from the
            // metadata, not from the event.
            this.PageMetaData.SortString = args.SortString;
            LoadList();
        }

        /// <summary>
        /// Refreshes the page
        /// </summary>
        /// <param name="sender">Where this event came from</param>
        /// <param name="e">The event arguments</param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            LoadList();
        }

        /// <summary>This method removes the selected rule from the whitelist and saves to the config.</summary>
        /// <param name="rule">The address of the rule to remove</param>
        private void RemoveRule(string rule)
        {
            // Reads the whole list, drops one entry and writes the whole list back. A rule added
            // by someone else between the read and the write is overwritten.
            try
            {
                var rules = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser).ToList();
                // Matches on exact, case-sensitive address text, the same value the grid uses as
                // the row key.
                var removedRule = rules.FirstOrDefault(p => p.address == rule);
                if (removedRule != null && removedRule.address != null)
                    rules.Remove(removedRule);
                // Writes even when no match was found, which rewrites the list unchanged.
                RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, rules);
            }
            catch { }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Each checked row costs one read and one write of the full list. Failures are
            // swallowed per rule, so the log entry below is written whether or not anything was
            // removed.
            foreach (string r in this.HyperGrid1.CheckedRows)
            {
                RemoveRule(r);
            }
            LoadList();

            RenbeRix.HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("SMTP auth bypass rule(s) deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
        }

        /// <summary>The load routine for the page</summary>
        /// <param name="sender">the form</param>
        /// <param name="e">load event arguments</param>
        private void frmSmtpAuthBypass_Load(object sender, EventArgs e)
        {

            this.Title = RenbeRix.HelperClasses.Strings.MENU.SMTPAuthenticationBypass;
            // Runs on every request, not only the first, so the context menu is wired again on
            // postbacks.
            this.contextSmtpAuth.CreateContext(this.HyperGrid1, this.btnEdit, this.btnDelete);
            if (!IsPostBack)
            {
                LoadList();
                this.PageMetaData.SkinPath = this.SkinImages;
            }
        }

        /// <summary>The data binding of the grid</summary>
        private void LoadList()
        {
            // "Item" is the default sort, because OrderBy below needs a non-empty property name.
            if (String.IsNullOrEmpty(this.PageMetaData.SortString))
            {
                this.PageMetaData.SortString = "Item";
            }
            this.HyperGrid1.SortString = this.PageMetaData.SortString;
            this.HyperGrid1.Columns = new List<HGDataColumn>()
            {
                new HGUrlColumn("editURL"),
                new HGCheckBoxColumn("guid"),
                new HGDataColumn("Item", GlobalStrings.IPAddresses) {AutoSort = "Item"},
                new HGDataColumn("Description", GlobalStrings.Description),
                new HGUrlColumn("editURL")
            };
            // Double-click opens the URL from the first edit column.
            this.HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)this.HyperGrid1.Columns[0];
            this.HyperGrid1.DoubleClickCallback = "DoubleClick";
            this.HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            try
            {
                // Dynamic LINQ parses SortString as a property expression on GridData. A name that
                // is not a property throws and lands in the catch below. A null address also
                // throws there, at Replace.
                List<GridData> smtpAuthList = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser).Select(list => new GridData
                {
                    guid = list.address,
                    Item = list.address.Replace("-", " - "),
                    Description = list.description,
                    editURL = WebPath.VirtualAppPath + "SystemAdmin/frmSmtpAuthBypassAdd.aspx?edit=" + list.address
                }).AsQueryable().OrderBy(this.PageMetaData.SortString).ToList();

                this.SetSecondaryTitleToItemCount(smtpAuthList.Count);
                this.HyperGrid1.DataSource = smtpAuthList;
                this.HyperGrid1.DataBind();
            }
            catch
            {
                this.ResultFailure = RenbeRix.HelperClasses.Strings.SystemAdmin.frmSmtpAuthBypass.FailedToLoad;
            }
        }

        /// <summary>A grid data record used by the HyperGrid for displaying whitlist in grid</summary>
        [global::SmartAssembly.Attributes.DoNotObfuscateType]
        private class GridData
        {
            /// <summary>
            /// GUID
            /// </summary>
            public string guid { get; set; }
            /// <summary>
            /// Item
            /// </summary>
            public string Item { get; set; }
            /// <summary>
            /// Description
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// Edit URL
            /// </summary>
            public string editURL { get; set; }
        }

        /// <summary>
        /// Class for meta data on page
        /// </summary>
        [Serializable]
        [global::SmartAssembly.Attributes.DoNotObfuscateType]
        public class SmtpAuthMetaData
        {
            /// <summary>
            /// Skin path 
            /// </summary>
            public string SkinPath { get; set; }
            /// <summary>
            /// Search string
            /// </summary>
            public string SearchString { get; set; }
            /// <summary>
            /// Sort string
            /// </summary>
            public string SortString { get; set; }
            /// <summary>
            /// Filter
            /// </summary>
            public string Filter { get; set; }
        }
    }
}
