using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config;
using ZallaLio.Config.MessageArchive;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.TimeZone;
using EvbeDex.HyperControls;
using EvbeDex.Web;

namespace RenbeRix.Main
{
    public class frmMessageArchiveSearch : CustomPage
    {
        private MessageArchiveRule[] _messageArchiveRules;

        protected EvbeDex.Web.WebControls.MenuBar menuArchiveSearch;
        protected EvbeDex.Web.WebControls.MenuItem btnSearch;
        protected EvbeDex.Web.WebControls.MenuItem btnSearchClear;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected DropDownSetting lstArchive;
        protected EvbeDex.Web.WebControls.DateSetting searchDate;
        protected TextSetting txtFrom;
        protected TextSetting txtTo;
        protected TextSetting txtSubject;

        /// <summary>
        /// The archive rules are fetched at most once per page instance and reused by
        /// FillArchiveList.
        /// </summary>
        private MessageArchiveRule[] MessageArchiveRules
        {
            get
            {
                if (_messageArchiveRules == null)
                {
                    _messageArchiveRules = RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser);
                }
                return _messageArchiveRules;
            }
        }

        /// <summary>
        /// Without a stored search, this returns a default 30-day window ending now. These are
        /// local server times even though the fields are named Utc.
        /// </summary>
        private MessageArchiveSearchArgs LastSearchArgs
        {
            get
            {
                MessageArchiveSearchArgs searchArgs = new MessageArchiveSearchArgs
                {
                    startDateUtc = DateTime.Now.AddDays(-30),
                    endDateUtc = DateTime.Now
                };
                // Setting this to null, as the clear button does, brings back the 30-day default
                // on the next read.
                object objSearch = Session["MessageArchiveSearchArgs"];

                if (objSearch != null)
                    searchArgs = (MessageArchiveSearchArgs)objSearch;

                return searchArgs;
            }
            set
            {
                Session["MessageArchiveSearchArgs"] = value;
            }
        }

        private string LastSelectedArchiveValue
        {
            get
            {
                // A null or missing session value falls back to "all", which matches the first
                // item added by FillArchiveList.
                return (string)(Session["MessageArchiveLastSelectedArchive"] ?? "all");
            }
            set
            {
                Session["MessageArchiveLastSelectedArchive"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            btnSearchClear.Click += btnClearSearch_Click;
            btnSearch.Click += btnSearch_Click;
            // Page_Load is wired here by hand as well as being an event handler, so it may run
            // twice if auto event wiring is also on. Its work is guarded by IsPostBack.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageArchiveSearch;
            if (!IsPostBack)
            {
                //Are we a sys admin?  If so then show all archivers
                if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
                {
                    lstArchive.Visible = true;
                    FillArchiveList();
                }
                //We are impersonating from the admin side so we want to show all archivers
                else if (Global.CurrentAdmin != null && (Request.QueryString["IsAdmin"] ?? "") == "true")
                {
                    lstArchive.Visible = true;
                    FillArchiveList();
                }
                //Domain admins only see their domain archiver
                else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                {
                    // With the list hidden, GetSelectedArchiveName falls back to the user's own
                    // domain.
                    lstArchive.Visible = false;
                }
                //None of the above apply so a normal user is here, we need to bail!
                else
                {
                    // User obviously got this url by hand so we log them out
                    Response.Redirect(string.Format(WebPath.HttpAbsoluteRootPath, "Logout.aspx"));
                    return;
                }

                //Set all the values.  On page load we pull from our session, on search button we push into it
                SetValues();
            }
        }

        /// <summary>
        /// The dropdown value is trusted only for system admins, and for impersonating admins while
        /// the list is shown. Everyone else is pinned to their own domain, so a posted list value
        /// cannot widen the search.
        /// </summary>
        private string GetSelectedArchiveName()
        {
            //System admin has the option to search on any archivers, but domain admins and users will need the default
            //This protects us from domain admins and users selecting dropdown items they are not allowed to search
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                return lstArchive.SelectedValue;
            }
            //If we are impersonating, we check if we are search all or only the domain we are impersonating
            else if (Global.CurrentAdmin != null && Global.IsImpersonating)
            {
                return !lstArchive.Visible ? Global.CurrentUser.Domain : lstArchive.SelectedValue;
            }

            // Default to the current users domain archiver
            return Global.CurrentUser.Domain;
        }

        private EvbeDex.Common.TimeZone.TimeZoneInfo GetUsersTimezoneInfo()
        {
            // System admins keep index -1, and GetValidTimeZone is then left to pick its fallback
            // zone. Other users' mail settings supply their own zone index.
            int timeZoneIndex = -1;
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                timeZoneIndex = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
            }
            return TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
        }

        /// <summary>
        /// Binds the archiver list with all the archivers the user had access to
        /// </summary>
        private void FillArchiveList()
        {
            lstArchive.Items.Add(new ListItem(GlobalStrings.AllDomains, "all"));
            foreach (MessageArchiveRule archiveRule in MessageArchiveRules)
            {
                // Values are trimmed and lowercased so they match what is stored in
                // LastSelectedArchiveValue and what is sent to the search.
                lstArchive.Items.Add(new ListItem(archiveRule.domain, archiveRule.domain.Trim().ToLowerInvariant()));
            }
        }

        /// <summary>
        /// Sets the initial search values from our remembered session values
        /// </summary>
        private void SetValues()
        {
            EvbeDex.Common.TimeZone.TimeZoneInfo userTimeZone = GetUsersTimezoneInfo();

            // Stored dates are in UTC and are shown in the user's zone, so a round trip through
            // the form keeps the same instant.
            searchDate.StartDate = userTimeZone.ConvertFromUtc(LastSearchArgs.startDateUtc, true);
            searchDate.EndDate = userTimeZone.ConvertFromUtc(LastSearchArgs.endDateUtc, true);

            txtFrom.Text = LastSearchArgs.from;
            txtTo.Text = LastSearchArgs.to;
            txtSubject.Text = LastSearchArgs.subject;

            // If it is visible we need to find/select the last choices
            if (lstArchive.Visible)
            {
                SetListValue(lstArchive.DropDownList, LastSelectedArchiveValue);
            }
        }

        /// <summary>
        /// Clears all our state and resets values
        /// </summary>
        private void btnClearSearch_Click(object sender, EventArgs e)
        {
            // Nulling both session values makes SetValues show the defaults, which are the last 30
            // days and "all".
            LastSearchArgs = null;
            LastSelectedArchiveValue = null;

            SetValues();
        }

        private bool ValidateInput(out string errorText)
        {
            errorText = "";
            // Only the dates are required. Empty from, to and subject fields are passed through as
            // empty strings.
            if (!searchDate.StartDate.HasValue || !searchDate.EndDate.HasValue)
            {
                errorText = RenbeRix.HelperClasses.Strings.Main.frmMessageArchiveSearch.InvalidDateInput;
                return false;
            }
            return true;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            string error = "";
            if (!ValidateInput(out error))
            {
                ResultFailure = error;
                return;
            }
            // Includes seconds on end date
            DateTime includingEndDate = searchDate.EndDate.Value.Date
                                                        .AddDays(1)
                                                        .AddSeconds(-1);
            EvbeDex.Common.TimeZone.TimeZoneInfo userTimeZone = GetUsersTimezoneInfo();

            MessageArchiveSearchArgs args = new MessageArchiveSearchArgs
            {
                startDateUtc = userTimeZone.ConvertToUtc(searchDate.StartDate.Value, true),
                endDateUtc = userTimeZone.ConvertToUtc(includingEndDate, true),
                from = txtFrom.Text.Trim(),
                to = txtTo.Text.Trim(),
                subject = txtSubject.Text.Trim()
            };

            if (lstArchive.Visible)
            {
                LastSelectedArchiveValue = lstArchive.SelectedValue;
            }

            // The search is started on the server and only its GUID travels to the results page.
            string searchGuid = RemoteWrapper.BeginMessageArchiveSearch(Global.CurrentUser, GetSelectedArchiveName(), args);

            // The arguments are stored only after the search has started, so a failed start leaves
            // the previous values in the session.
            LastSearchArgs = args;

            // IsAdmin is forwarded so the results page can keep the admin context.
            Response.Redirect((Request["IsAdmin"] ?? "") == "true" ? $"frmMessageArchiveSearchResults.aspx?IsAdmin=true&searchGuid={searchGuid}" : $"frmMessageArchiveSearchResults.aspx?searchGuid={searchGuid}");
        }
    }
}
