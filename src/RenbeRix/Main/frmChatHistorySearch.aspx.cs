/*
 * Lets a system or domain administrator search chat history by date range and optional from, to
 * and text filters, start a remote search with them and redirect to a results page keyed by the
 * returned search id. The last submitted arguments are kept in session state, so the form reopens
 * pre-filled, and with nothing stored it defaults to the previous 30 days. Dates are shown in the
 * user's time zone and converted to UTC before the search starts. Clearing the form drops the
 * session value and refills the controls from those defaults.
 */
using ZallaLio.Config.ChatHistory;
using EvbeDex.Common.TimeZone;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings.Main;
using RenbeRix.HelperClasses.Users;
using System;
using System.Web;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;

namespace RenbeRix.Main
{
    public class frmChatHistorySearch : CustomPage
    {
        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuChatHistorySearch;
        protected EvbeDex.Web.WebControls.MenuItem btnSearch;
        protected EvbeDex.Web.WebControls.MenuItem btnClearSearch;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.Web.WebControls.DateSetting DateRange;
        protected EvbeDex.HyperControls.TextSetting txtFrom;
        protected EvbeDex.HyperControls.TextSetting txtTo;
        protected EvbeDex.HyperControls.TextSetting txtText;

        #endregion

        #region Accessors

        private ChatHistorySearchArgs LastChatSearchArgs
        {
            get
            {
                // Each read builds a fresh default and replaces it only when the session holds a
                // value, so the getter never returns null; the 30-day window applies only when
                // nothing is stored.
                var rtn = new ChatHistorySearchArgs { StartDateUtc = DateTime.Now.AddDays(-30), EndDateUtc = DateTime.Now };
                var lastSearch = Session["ChatHistorySearchArgs"];
                if (lastSearch != null)
                    rtn = (ChatHistorySearchArgs) lastSearch;

                return rtn;
            }
            // Assigning null, as the clear button does, empties the session entry, so the next
            // read falls back to the defaults.
            set => Session["ChatHistorySearchArgs"] = value;
        }

        #endregion

        #region Page Events

        protected override void OnInit(EventArgs e)
        {
            btnClearSearch.Click += btnClearSearch_Click;
            btnSearch.Click += btnSearch_Click;

            Load += Page_Load;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalStrings.ChatHistorySearch;
            if (!IsPostBack)
            {
                // The check sits inside the !IsPostBack branch, so it runs on the first request
                // for the page; any user who is neither a system nor a domain admin is sent to the
                // logout page.
                if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                {
                    Response.Redirect(string.Format(EvbeDex.Web.WebPath.HttpAbsoluteRootPath, "Logout.aspx"));
                    return;
                }
                SetValues();
            }
        }

        #endregion

        #region Methods

        private void SetValues()
        {
            var timeZoneInfo = GetUsersTimezoneInfo();
            // Every access to LastChatSearchArgs reads the session again, and with an empty
            // session each access builds a new default object, so the two dates here come from
            // separate DateTime.Now calls.
            DateRange.StartDate = timeZoneInfo.ConvertFromUtc(LastChatSearchArgs.StartDateUtc, true);
            DateRange.EndDate = timeZoneInfo.ConvertFromUtc(LastChatSearchArgs.EndDateUtc, true);
            txtFrom.Text = LastChatSearchArgs.From;
            txtTo.Text = LastChatSearchArgs.To;
            txtText.Text = LastChatSearchArgs.Text;
        }

        private void btnClearSearch_Click(object sender, EventArgs e)
        {
            // Removing the stored arguments first lets SetValues refill every control from the
            // 30-day defaults.
            LastChatSearchArgs = null;
            SetValues();
        }

        private bool ValidateInput(out string errorText)
        {
            errorText = "";
            // Only the presence of both dates is checked; empty From, To and Text values pass.
            if (!DateRange.StartDate.HasValue || !DateRange.EndDate.HasValue)
            {
                errorText = RenbeRix.HelperClasses.Strings.Main.frmMessageArchiveSearch.InvalidDateInput;
                return false;
            }

            return true;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            var parseErrorText = "";
            if (!ValidateInput(out parseErrorText))
            {
                ResultFailure = parseErrorText;
                return;
            }

            //we want to search the end date, so we need to add a day then subtract a second.
            var endDate = DateRange.EndDate.Value.Date.AddDays(1).AddSeconds(-1);
            // The end bound becomes 23:59:59 of the chosen day in the user's zone, whatever time
            // the picker held, while the start date is used as picked; both are converted to UTC
            // only after this.
            var timeZoneInfo = GetUsersTimezoneInfo();

            var searchQuery = new ChatHistorySearchArgs
            {
                StartDateUtc = timeZoneInfo.ConvertToUtc(DateRange.StartDate.Value, true),
                EndDateUtc = timeZoneInfo.ConvertToUtc(endDate, true),
                From = txtFrom.Text.Trim(),
                To = txtTo.Text.Trim(),
                Text = txtText.Text.Trim(),
                Domain = Global.CurrentUser.Domain.Trim()
            };
            // A search with only a To value is moved into From and To is cleared, so a one-sided
            // search always arrives in From; for example From "" and To "x" become From "x" and To
            // "".
            if (searchQuery.From.Length == 0)
            {
                searchQuery.From = searchQuery.To;
                searchQuery.To = "";
            }

            // The arguments are stored in session only after the remote search has started;
            // Response.Redirect with a single argument ends the response, so nothing after it
            // runs.
            var searchGuid = RemoteWrapper.BeginChatHistorySearch(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, searchQuery);
            LastChatSearchArgs = searchQuery;
            Response.Redirect($"frmChatHistorySearchResults.aspx?searchGuid={searchGuid}");
        }

        private TimeZoneInfo GetUsersTimezoneInfo()
        {
            // System admins skip the mail-settings lookup and pass -1 to GetValidTimeZone; every
            // other user passes the index stored in their own mail settings.
            var timeZoneIndex = -1;
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin)
                timeZoneIndex =
                    UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress)
                        .TimeZoneIndex;

            return TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
        }

        #endregion
    }
}
