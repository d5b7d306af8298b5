/*
 * Shows a user's calendar, or a shared one, in three coordinated calendars and a main area that
 * switches between a month grid, an hourly single-day table and a multi-day list, depending on
 * which dates are selected in the navigator (CalNav). Page_Load first checks access through
 * SetupSharing; on the first request it seeds the selection from the query string or the session,
 * then calls UpdateVisibleCalendars, which later clicks, refreshes and selection changes also
 * call. Events are loaded lazily, once per request, into calData. GetDailyEvents turns them into
 * sorted DayEvent items, and BindDay, BindMultiDays and the three DayRender handlers all draw from
 * it. The viewed date range is saved in session between requests. The sharing query string
 * (calendar, user, mapped) is appended to the links the page builds, so follow-up pages open the
 * same calendar.
 */
#region Using Directives

using ZallaLio.Config.Calendaring;

using EvbeDex.Common.XSS;
using EvbeDex.Compression.Zip;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web.Controls;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Sharing;
using RenbeRix.HelperClasses.WebDAV;
using RenbeRix.UserControls;

using Telerik.Web.UI;

using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;

#endregion Using Directives

namespace RenbeRix.Main.Calendar
{
	/// <summary>
	/// frmOverview_aspx
	/// </summary>
	public class frmOverview : CustomPage
	{
        #region Controls

        /// <summary>
        /// Server controls declared in the page markup; ASP.NET assigns each field to the control
        /// whose ID matches its name, so renaming a field requires renaming the control ID too.
        /// </summary>
        protected System.Web.UI.WebControls.Literal ShareLiteral;
        protected EvbeDex.HyperControls.HyperMenu rightClickMenu;
        protected EvbeDex.HyperControls.HyperMenuItem menuEdit;
        protected EvbeDex.HyperControls.HyperMenuItem menuDelete;
        protected System.Web.UI.WebControls.HiddenField MenuID;
        protected Telerik.Web.UI.RadSplitter RadSplitter1;
        protected Telerik.Web.UI.RadPane ContentLeftPanel;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected System.Web.UI.HtmlControls.HtmlTable CalendarTable;
        protected System.Web.UI.HtmlControls.HtmlTableRow dayView;
        protected System.Web.UI.HtmlControls.HtmlTableRow multiDaysView;
        protected System.Web.UI.WebControls.Repeater multiDaysRepeater;
        protected System.Web.UI.HtmlControls.HtmlTableRow monthView;
        protected Telerik.Web.UI.RadCalendar MainCalendar;
        protected Telerik.Web.UI.RadSplitBar VertSplit1;
        protected Telerik.Web.UI.RadPane ContentRightPanel;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected Telerik.Web.UI.RadCalendar CalNav;
        protected Telerik.Web.UI.RadCalendar CalPreview;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected System.Web.UI.WebControls.Image monthSelectImage;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.Image weekSelectImage;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddEventButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon OutlookButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon PrintButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon NextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon PreviousImageButton;
        protected System.Web.UI.WebControls.Literal dayLiteral;
        protected bool CellsSet;

        #endregion

        /// <summary>
        /// Access level to the displayed calendar, set by SetupSharing. Comparisons such as
        /// m_access &lt; ShareAccess.Full rely on the enum's numeric order. None suppresses all
        /// events in GetDailyEvents, and Availability replaces event details with busy blocks.
        /// </summary>
        private ShareAccess m_access;
        /// <summary>
        /// Set by VerifyAccess in SetupSharing; decides whether the shared-resource banner is
        /// shown.
        /// </summary>
        private bool m_shared;

        /// <summary>
        /// Gets the style sheet reference for the control
        /// </summary>
        public string StyleSheetReference
        {
            get
            {
                // Passes the "Mail/" folder to the common CSS handler, so this page takes its
                // stylesheet from that folder.
                return EvbeDex.Web.HttpHandlers.CommonCssHandler.GetCommonCssFile(this, "Mail/");
            }
        }

        /// <summary>
        /// Raises the init event
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // All handlers are attached during Init, before Load and before postback events are
            // raised, so Page_Load and the click and selection handlers are in place when ASP.NET
            // dispatches them.
            this.Load += new EventHandler(Page_Load);
            this.PreviousImageButton.Click += new EventHandler(this.PreviousImageButton_Click);
            this.NextImageButton.Click += new EventHandler(this.NextImageButton_Click);
            this.rightClickMenu.Clicked += new EvbeDex.HyperControls.MenuClickedEventHandler(this.rightClickMenu_Clicked);
            base.OnInit(e);
            this.lnkRefresh.Click += new EventHandler(this.lnkRefresh_Click);

            // Every cell of each of the three calendars is drawn through GetDailyEvents, so a
            // single render calls it once per visible day in each calendar.
            this.CalNav.DayRender += new Telerik.Web.UI.Calendar.DayRenderEventHandler(CalNav_DayRender);
            this.CalPreview.DayRender += new Telerik.Web.UI.Calendar.DayRenderEventHandler(CalPreview_DayRender);
            this.MainCalendar.DayRender += new Telerik.Web.UI.Calendar.DayRenderEventHandler(MainCalendar_DayRender);

            // A month change in the navigator keeps the preview one month ahead. A selection
            // change re-renders the whole main area through UpdateVisibleCalendars.
            this.CalNav.DefaultViewChanged += new Telerik.Web.UI.Calendar.DefaultViewChangedEventHandler(CalNav_DefaultViewChanged);
            this.CalNav.SelectionChanged += new Telerik.Web.UI.Calendar.SelectedDatesEventHandler(CalNav_SelectionChanged);
        }
        #region Properties

        /// <summary>
        /// Gets the current user's current time value
        /// </summary>
        private DateTime UsersNow
        {
            get
            {
                // Read anew on each access. Its .Date is compared with rendered days to mark today
                // and serves as the fallback for the session-stored range.
                return RenbeRix.HelperClasses.UserInformation.GetUsersLocalTime();
            }
        }

        /// <summary>
        /// Gets the current user's mail setting data
        /// </summary>
        private UserMailSettingsData UsersSettings
        {
            get
            {
                return RenbeRix.HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        /// <summary>
        /// Gets the name of the current calendar being used
        /// </summary>
        protected string CalendarName
        {
            get
            {
                // A missing and an empty "cal" value both give an empty string, so callers never
                // receive null.
                if (Request.QueryString["cal"] != null && Request.QueryString["cal"] != "")
                    return Request.QueryString["cal"];
                else
                    return "";
            }
        }

		/// <summary>
		/// Gets the query string for the named calendar
		/// </summary>
		protected string CalendarNameQS
		{
			get
			{
				// The fragment starts with '&' so it can follow an existing parameter. It is empty
				// when no calendar is named, and the value is escaped through EncodeQueryValue.
				if (Request.QueryString["cal"] != null && Request.QueryString["cal"] != "")
					return "&cal=" + EncodeQueryValue(Request.QueryString["cal"]);
				else
					return "";
			}
		}

		/// <summary>
		/// Gets the query string for the user name
		/// </summary>
		protected string ShareUserQS
		{
			get
			{
				// Both keys are always emitted, even when empty: a request with neither value
				// yields "&user=&mapped=".
				string userName = Request.QueryString["user"];
				string mapped = Request.QueryString["mapped"];
				if (userName == null)
					userName = string.Empty;
				if (mapped == null)
					mapped = string.Empty;
				return string.Format("&user={0}&mapped={1}", EncodeQueryValue(userName), EncodeQueryValue(mapped));
			}
		}

		/// <summary>
		/// Encodes a value for use in a query string
		/// </summary>
		/// <param name="value">The value to encode</param>
		/// <returns>The encoded value</returns>
		private static string EncodeQueryValue(string value)
		{
			// Null and empty values are returned unchanged, so a null input gives null.
			if (string.IsNullOrEmpty(value))
				return value;
			// UrlEncode leaves apostrophes as they are, so they are replaced with %27; generated
			// URLs end up inside single-quoted JavaScript strings such as OpenNewMessage('...').
			// Example: "o'neil" becomes "o%27neil".
			return HttpUtility.UrlEncode(value).Replace("'", "%27");
		}

		/// <summary>
		/// Gets the query string for accessing the calendar or tasks list
		/// </summary>
		protected string SharingQS
		{
			get
			{
				// Calendar fragment followed by user/mapped fragment. It is never empty, because
				// ShareUserQS always contributes both keys.
				return CalendarNameQS + ShareUserQS;
			}
		}

		/// <summary>
		/// Gets the query string for the time frame
		/// </summary>
		protected string TimeFrameQS
		{
			get
			{
				// The first selected date is formatted with the invariant short date pattern
				// (MM/dd/yyyy), the same culture SetupInitialView uses when it parses dt, wt and
				// mt back.
				if (CalNav.SelectedDates.Count < 1)
					return "";
				string firstDateString = CalNav.SelectedDates[0].Date.ToString("d", CultureInfo.InvariantCulture);

				// Day is tested before week and month. A single date therefore always maps to dt,
				// seven Sunday-to-Saturday dates map to wt, and a full month maps to mt.
				if (IsDaySelected())
					return "&dt=" + firstDateString;
				else if (IsWeekSelected())
					return "&wt=" + firstDateString;
				else if (IsMonthSelected())
					return "&mt=" + firstDateString;
				// Other selections, such as the three-day "upcoming" range, add no time-frame
				// parameter.
				return "";
			}
		}

		/// <summary>
		/// Gets the calendar events
		/// </summary>
		private CalendarData calData
		{
			get
			{
				// Loaded at most once per page instance. The delete handler resets _calData to
				// null so the next access reloads from the remote store.
				if ( _calData == null )
				{
					string user = Request.QueryString["user"];
					// When a "user" parameter is present, that user's calendar in the current
					// user's domain is read; otherwise the current user's own calendar is read,
					// with the same calendar name in both cases.
					if ( user != null && user.Length > 0 )
						_calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, user, this.CalendarName);
					else
						_calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, this.CalendarName);
				}
				return _calData;
			}
		}
		private CalendarData _calData = null;
		#endregion
        /// <summary>
        /// Handles the page load event
        /// </summary>
        /// <param name="sender">Object invoking the page load</param>
        /// <param name="e">Arguments for the event</param>
        private void Page_Load(Object sender, EventArgs e)
        {
            // Applies the skin to the splitter and the three calendars on every request, postbacks
            // included.
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(this.RadSplitter1, this.Page);
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(this.MainCalendar, this);
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(this.CalPreview, this);
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(this.CalNav, this);
            
            // The menu opens as a context menu; the event links call ShowRightClick with the
            // event's guid from their oncontextmenu attribute.
            this.rightClickMenu.Options.IsContextMenu = true;

            // These two run before the access check, so the calendar styling and the Outlook
            // button are set up even when SetupSharing fails.
            ConfigureCalendarProperties();
            SetupOutlookButton();
			// On failure ResultFailure already holds the message, and the first-request date setup
			// below is skipped.
			if (!SetupSharing())
				return;

			// First request: every calendar is pointed at the user's current time and the preview
			// a month later. SetupInitialView then overrides the selection from the query string
			// or session, and UpdateVisibleCalendars builds the view.
			if (!IsPostBack)
			{
				this.MainCalendar.SelectedDate = UsersNow;
				this.MainCalendar.FocusedDate = UsersNow;
				this.CalNav.FocusedDate = UsersNow;
				this.CalNav.SelectedDate = UsersNow;
				this.CalPreview.FocusedDate = UsersNow.AddMonths(1);
				SetupInitialView();
				UpdateVisibleCalendars();
			}
			else
			{
                // On postback the view itself is rebuilt by whichever event handler fires; here
                // only the preview is moved to the month after the navigator's focus.
                this.CalPreview.FocusedDate = this.CalNav.FocusedDate.AddMonths(1);
                // Day 15 exists in every month, so pinning the preview's focus there keeps it
                // inside the intended month whatever day the navigator was focused on.
                this.CalPreview.FocusedDate = new DateTime(this.CalPreview.FocusedDate.Year, this.CalPreview.FocusedDate.Month, 15);
            }

        }

        /// <summary>
        /// Per-request flag set by PreloadDates, so the preload runs only on the first
        /// GetDailyEvents call of the request.
        /// </summary>
        bool preloaded = false;
        /// <summary>
        /// Preloads all of the dates in reference to the calendars so that it doesn't have to parse through all events for each day
        /// </summary>
        public void PreloadDates()
        {
            // The flag is set before any work, so a failure inside the preload is not retried by
            // later GetDailyEvents calls in the same request.
            preloaded = true;
            DateTime firstDate, lastDate;

            // The window starts as navigator focus through preview focus and is widened to include
            // the main calendar's focus.
            firstDate = this.CalNav.FocusedDate.Date;
            lastDate = this.CalPreview.FocusedDate.Date;
            if (this.MainCalendar.FocusedDate.Date < firstDate)
                firstDate = this.MainCalendar.FocusedDate.Date;
            if (this.MainCalendar.FocusedDate.Date > lastDate)
                lastDate = this.MainCalendar.FocusedDate.Date;

            // Padded by two months on each side. Example: navigator on 15 March, preview on 15
            // April and main calendar on 10 March give 10 January to 15 June, which covers the
            // leading and trailing days from neighbouring months that calendar grids display.
            firstDate = firstDate.AddMonths(-2);
            lastDate = lastDate.AddMonths(2);
            if (this.calData != null) {
                // Parsing is done once; ParsedEvents below is read only after Parsed is true.
                if (!this.calData.Parsed)
                    this.calData.ParseAllEvents();

                List<VCalendar> calendars = this.calData.ParsedEvents.Cast<VCalendar>().ToList();
                foreach (VCalendar cal in calendars)
                {
                    foreach (Event curEvent in cal.EventList)
                    {
                        // Each event of every parsed calendar receives the padded window, its
                        // calendar and the time zone index from the current user's cached mail
                        // settings, which are looked up again for every event.
                        curEvent.PreloadDates(firstDate, lastDate, cal, RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the dates based on query strings
        /// </summary>
        public void SetupInitialView()
        {
            // The selection is cleared first so each branch builds from empty. Only the first
            // matching key applies, in the order range, dt, wt, mt, sDate/eDate, then the session
            // range.
            this.CalNav.SelectedDates.Clear();
            if (Request.QueryString["range"] != null)
            {
                switch (Request.QueryString["range"].ToLowerInvariant())
                {
                    case "today":
                        // A single date, which UpdateVisibleCalendars shows as the hourly day
                        // view.
                        this.CalNav.SelectedDate = new DateTime(this.UsersNow.Date.Ticks, DateTimeKind.Local);
                        break;
                    case "upcoming":
                        DateTime begin = this.UsersNow.Date;
                        begin = new DateTime(begin.Ticks, DateTimeKind.Local);
                        // Today plus the next two days. Three dates match none of the day, week or
                        // month tests, so the multi-day list is shown without previous/next
                        // buttons.
                        for (int i = 0; i < 3; i++)
                            this.CalNav.SelectedDates.Add(new RadDate(begin.AddDays(i).Date));
                        break;
                    case "week":
                        DateTime today = this.UsersNow.Date;
                        // Steps back to the culture's first day of the week. Example: Wednesday
                        // (3) with Sunday first (0) gives (3-0+7)%7 = 3 days back; Sunday (0) with
                        // Monday first (1) gives (0-1+7)%7 = 6 days back, to the previous Monday.
                        DateTime startingDate = today.AddDays(-(((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
                        for (int i = 0; i < 7; i++)
                            this.CalNav.SelectedDates.Add(new RadDate(startingDate.AddDays(i).Date));
                        break;
                    case "month":
                        // Every day of the current month starting from the 1st. An unrecognised
                        // range value leaves the selection empty, which IsMonthSelected treats as
                        // a month.
                        DateTime firstDay = new DateTime(this.UsersNow.Year, this.UsersNow.Month, 1, 0, 0, 0, DateTimeKind.Local);
                        for (int i = 0; i < DateTime.DaysInMonth(firstDay.Year, firstDay.Month); i++)
                            this.CalNav.SelectedDates.Add(new RadDate(firstDay.AddDays(i)));
                        break;
                    default:
                        break;
                }
            }
            else if (Request.QueryString["dt"] != null && Request.QueryString["dt"] != "")
            {
                DateTime result;
                // Parsed with the invariant culture to match TimeFrameQS. An unparseable value
                // silently leaves the selection empty.
                if (DateTime.TryParse(Request.QueryString["dt"], CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                {
                    this.CalNav.SelectedDate = result;
                }
            }
            else if (Request.QueryString["wt"] != null && Request.QueryString["wt"] != "")
            {
                DateTime result;
                if (DateTime.TryParse(Request.QueryString["wt"], CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                {

                    // Seven consecutive days starting at the given date, without aligning to a
                    // week start.
                    for (int i = 0; i < 7; i++)
                        this.CalNav.SelectedDates.Add(new RadDate(result.AddDays(i)));
                }
            }
            else if (Request.QueryString["mt"] != null && Request.QueryString["mt"] != "")
            {
                DateTime result;
                if (DateTime.TryParse(Request.QueryString["mt"], CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                {

                    // Adds DaysInMonth(result) consecutive days beginning at the parsed date
                    // itself, so the whole month is selected when that date is the 1st.
                    for (int i = 0; i < DateTime.DaysInMonth(result.Year, result.Month); i++)
                        this.CalNav.SelectedDates.Add(new RadDate(result.AddDays(i)));
                }
            }
            else if (Request.QueryString["sDate"] != null && Request.QueryString["eDate"] != null)
            {
                // Both keys must be present; if either is missing this branch is skipped and the
                // session range is used.
                DateTime start, end;
                if (DateTime.TryParse(Request.QueryString["sDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                    && DateTime.TryParse(Request.QueryString["eDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
                {
                    // The start is inclusive and the end exclusive: sDate 1 March and eDate 4
                    // March select 1, 2 and 3 March. An end on or before the start selects
                    // nothing.
                    while (start < end)
                    {
                        this.CalNav.SelectedDates.Add(new RadDate(start));
                        start = start.AddDays(1);
                    }
                }
            }
            else
            {
                // Restores the range saved by UpdateVisibleCalendars. The do-while adds the start
                // date even when the stored end is earlier; with no session values both bounds
                // default to UsersNow, giving one day.
                DateTime firstDate = this.LastViewingAreaStart;
                do
                {
                    this.CalNav.SelectedDates.Add(new RadDate(firstDate));
                    firstDate = firstDate.AddDays(1);
                } while (firstDate <= this.LastViewingAreaEnd);
            }
        }

        /// <summary>
        /// Configures the access privileges for the calendar that is being opened
        /// </summary>
		public bool SetupSharing()
		{
			// VerifyAccess fills m_shared and m_access. Any exception is shown through
			// ResultFailure and returns false, which makes Page_Load stop.
			try
			{
				WebHelper.Current.VerifyAccess(SharingItem.Calendar, string.Empty, out m_shared, out m_access);
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return false;
			}

			bool hasSharedCalendars = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedCalendars;

			// Taken together, the two conditions hide the Outlook button whenever enterprise
			// functionality is absent, whatever the shared-calendar setting or resource state.
			if (!hasSharedCalendars || !CustomMailPage.HasEnterpriseFunctionality || WebHelper.Current.IsSharedResource)
			{
				if (!CustomMailPage.HasEnterpriseFunctionality)
					OutlookButton.Visible = false;
			}

			// Defaults to the current user so the banner has an owner name when no "user"
			// parameter is given.
			UserData sharedUser = Global.CurrentUser;
			string user = Request.QueryString["user"];
			// When another user is named, access is reset to None and recomputed for that user's
			// named calendar, replacing the value from VerifyAccess. The account address is built
			// from the user name and the current user's domain.
			if (user != null && user.Length > 0)
			{
				m_access = ShareAccess.None;
				try
				{
					sharedUser = RemoteWrapper.GetUser(Global.CurrentUser, user + "@" + Global.CurrentUser.domain);
					m_access = WebHelper.Current.GetAccessToShare(Global.CurrentUser, sharedUser.userName, SharingItem.Calendar, CalendarName);
					// A share that grants nothing stops the page with the localized no-access
					// message.
					if (m_access == ShareAccess.None)
					{
						ResultFailure = GlobalStrings.NoAccess;
						return false;
					}
				}
				catch
				{
					ResultFailure = GlobalStrings.CouldNotConnect;
					return false;
				}
			}

			// Adding and deleting need Full access; the edit menu item stays visible. The delete
			// handler repeats this check on the server side.
			if (m_access < ShareAccess.Full)
			{
				AddEventButton.Visible = false;
				menuDelete.Visible = false;
			}

			// The banner names the owner and a localized access name looked up as "@Sharing" plus
			// the enum name, for example "@SharingFull".
			if (m_shared)
			{
				ShowShareInfo = true;
				ShareLiteral.Text = string.Format(GlobalStrings.SharedResource, sharedUser.UserName, GlobalString("@Sharing" + m_access.ToString()));
			}
			else
			{
				ShowShareInfo = false;
			}

			return true;

		}

        /// <summary>
        /// Configures the navigation calendar and the main calendar
        /// </summary>
        public void ConfigureCalendarProperties()
        {
            // Arrow images come from the current skin's image folder. Row headers are hidden on
            // the preview and main calendars, and the main calendar shows full day names in its
            // column headers.
            this.monthSelectImage.ImageUrl = this.SkinImages + "misc/right2.gif";
            this.weekSelectImage.ImageUrl = this.SkinImages + "misc/right.gif";
            this.CalPreview.ShowRowHeaders = false;
            this.MainCalendar.ShowRowHeaders = false;
            this.MainCalendar.ShowColumnHeaders = true;
            this.MainCalendar.DayNameFormat = System.Web.UI.WebControls.DayNameFormat.Full; 
        }

        /// <summary>
        /// Gets all of the current calendar events for a day
        /// </summary>
        /// <param name="day">The day to check</param>
        /// <returns>Details of all events on the day</returns>
        private DayEvent[] GetDailyEvents(DateTime day)
        {
            // Returns an empty array when no data is loaded; the Sort and ToArray below still run,
            // so callers never receive null.
            List<DayEvent> ret = new List<DayEvent>();

            // A calendar that SetupSharing refused (no access) shows no events.
            if (this.calData != null && m_access != ShareAccess.None)
            {
                // The first call in a request triggers PreloadDates for the padded window around
                // the visible calendars.
                if (!preloaded)
                    PreloadDates();

                List<VCalendar> calEvents = this.calData.ParsedEvents.Cast<VCalendar>().ToList();
                foreach (VCalendar cal in calEvents)
                {
                    // Each occurrence inside [day, day + 1) is requested with the user's time zone
                    // bias for the event's start date, then passed to Constrain.
                    foreach (Event curEvent in cal.EventList)
                    {
					    // final constraint-checking here
					    DateTime[] dts = curEvent.DatesInRange(day.Date, day.Date.AddDays(1), cal, UserInformation.GetUserTimeZoneBias(curEvent.DateStart.Date));
                        foreach (DateTime dt in dts)
                        {
						    // A null result from Constrain drops the occurrence. Otherwise the
						    // first two elements are used as the start and stop shown for this
						    // day.
						    DateTime[] ndt = curEvent.Constrain(dt, day.Date);
						    if (ndt == null)
							    continue;

						    string locationStr = curEvent.Location.Length == 0 ? "" : " (" + curEvent.Location + ")";
						    // Tooltip text uses the current culture's short time pattern, for
						    // example "[9:00 AM - 10:00 AM] Review (Room 2)" under en-US.
						    string title =
							    string.Format("[{0:t} - {1:t}] ", ndt[0], ndt[1]) +
							    curEvent.Summary +
							    locationStr;
						    string altImg = "";
						    // Any recurrence frequency other than None adds the small recurring
						    // icon in front of the name.
						    if (curEvent.RRule.Frequency != RecurringRule.FrequencyTypes.None)
							    altImg = string.Format("<img src=\"{0}Misc/RecurringSM.gif\">",SkinImages);
						    // Availability-only access hides the event: no UID, the localized busy
						    // label instead of the summary, no location, a "#" link and a tooltip
						    // with only the times.
						    if (m_access == ShareAccess.Availability)
						    {
							    ret.Add(new DayEvent("", ndt[0], ndt[1],
								    GlobalStrings.BusyTime,
								    "",
								    altImg,
								    "#",
								    string.Format("[{0:t} - {1:t}]", ndt[0], ndt[1])));
						    }
						    else
						    {
							    // Full details link to the edit page with the UID escaped by
							    // EncodeQueryValue, plus the sharing and time-frame parameters.
							    // Double quotes in the tooltip become apostrophes.
							    ret.Add(new DayEvent(curEvent.UID, ndt[0], ndt[1],
								    curEvent.Summary,
								    curEvent.Location,
								    altImg,
								    "frmEvent.aspx?edit=" + EncodeQueryValue(curEvent.UID) + SharingQS + TimeFrameQS, 
								    title.Replace("\"","'")));
						    }
                        }
                    }
                }
            }

            // Sorts by start time through DayEvent.CompareTo. List.Sort is not stable, so events
            // with equal starts may appear in any order.
            ret.Sort();

            return ret.ToArray();
        }

        /// <summary>
        /// Updates the dates of the two visible calendars so they are on the appropriate selected dates
        /// </summary>
        private void UpdateVisibleCalendars()
        {
            // The main calendar is focused on CalNav.SelectedDate; the previous/next handlers
            // later step from this focus.
            this.MainCalendar.FocusedDate = this.CalNav.SelectedDate;

            this.LastViewingAreaStart = this.CalNav.SelectedDate;
            this.CalNav.FocusedDate = this.CalNav.SelectedDate;
            // For multi-date selections the navigator is focused on the middle date, index Count/2
            // (index 3 of 7), so it shows the month holding the middle of the range.
            if (this.CalNav.SelectedDates.Count > 1)
                this.CalNav.FocusedDate = this.CalNav.SelectedDates[this.CalNav.SelectedDates.Count / 2].Date;

            //For the month navigator add a month onto the CalNav focused dates
            this.CalPreview.FocusedDate = this.CalNav.FocusedDate.AddMonths(1);
            // Same preview placement as in Page_Load: one month after the navigator, on day 15.
            this.CalPreview.FocusedDate = new DateTime(this.CalPreview.FocusedDate.Year, this.CalPreview.FocusedDate.Month, 15);


            // DateTime.MinValue marks "not yet set". Example: selection 3, 1, 2 March gives start
            // 1 March and end 3 March regardless of order.
            DateTime startingDate = DateTime.MinValue, finishingDate = DateTime.MinValue;
            for (int i = 0; i < this.CalNav.SelectedDates.Count; i++)
            {
                if (this.CalNav.SelectedDates[i].Date < startingDate || startingDate == DateTime.MinValue)
                    startingDate = this.CalNav.SelectedDates[i].Date;
                if (this.CalNav.SelectedDates[i].Date >= finishingDate || finishingDate == DateTime.MinValue)
                    finishingDate = this.CalNav.SelectedDates[i].Date;
            }
            // Saved in session so a later request with no date parameters restores the same range
            // in SetupInitialView.
            this.LastViewingAreaStart = startingDate;
            this.LastViewingAreaEnd = finishingDate;

            // The default date for the add-event link; the day view replaces it with the selected
            // day.
            DateTime today = UserInformation.GetUsersLocalTime();

            // Month is tested first, and an empty selection counts as a month. A single date is a
            // day, seven Sunday-to-Saturday dates are a week, and anything else is a custom range.
            if (IsMonthSelected())
            {
                this.monthView.Visible = true;
                this.multiDaysView.Visible = false;
                this.Title = this.CalNav.SelectedDate.ToString("Y", CultureInfo.CurrentCulture);
                this.dayView.Visible = false;
                this.PreviousImageButton.ResourceIDGlobal = "@Previous";
                this.NextImageButton.ResourceIDGlobal = "@Next";
                this.PreviousImageButton.Visible = true;
                this.NextImageButton.Visible = true;
            }
            else if (IsDaySelected())
            {
                this.monthView.Visible = false;
                this.multiDaysView.Visible = false;
                // Builds the hourly table into dayLiteral. Only the day branch does this; month
                // view is drawn by MainCalendar_DayRender.
                BindDay();
                today = this.CalNav.SelectedDate;
                this.Title = this.CalNav.SelectedDate.ToString("D", CultureInfo.CurrentCulture);
                this.dayView.Visible = true;
                this.PreviousImageButton.ResourceIDGlobal = "@Previous";
                this.NextImageButton.ResourceIDGlobal = "@Next";
                this.PreviousImageButton.Visible = true;
                this.NextImageButton.Visible = true;
            }
            else if (IsWeekSelected())
            {
                this.monthView.Visible = false;
                this.multiDaysView.Visible = true;
                BindMultiDays();
                this.Title = string.Format("Week of {0}", this.CalNav.SelectedDate.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture));
                this.dayView.Visible = false;
                this.PreviousImageButton.ResourceIDGlobal = "@Previous";
                this.NextImageButton.ResourceIDGlobal = "@Next";
                this.PreviousImageButton.Visible = true;
                this.NextImageButton.Visible = true;
            }
            else
            {
                this.monthView.Visible = false;
                this.multiDaysView.Visible = true;
                BindMultiDays();
                // Custom range: the title shows the first and last selected dates in selection
                // order. Previous/next are hidden because their handlers only step months, days
                // and weeks.
                this.Title = string.Format("{0} - {1}", this.CalNav.SelectedDates[0].Date.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture), this.CalNav.SelectedDates[this.CalNav.SelectedDates.Count - 1].Date.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture));
                this.dayView.Visible = false;
                this.PreviousImageButton.Visible = false;
                this.NextImageButton.Visible = false;
            }

            // The title is prefixed with the friendlyName parameter when it has a value, otherwise
            // with the localized "my calendar" label.
            string friendlyName = Request.QueryString["friendlyName"];
            if (friendlyName.HasValue())
                this.Title = string.Format("{0} - {1}", friendlyName, this.Title);
            else
                this.Title = string.Format("{0} - {1}", GlobalStrings.MyCalendar, this.Title);

			string scriptToRun = string.Empty;

			// The title is sanitized for a single-quoted script string. ChangeInnerTitle2 also
			// receives the domain when the user has one.
			if ( Global.CurrentUser != null && Global.CurrentUser.domain.HasValue() )
				scriptToRun = string.Format("ChangeInnerTitle2('{0}','{1}');", XSSHelper.SanitizeForScript(Title), Global.CurrentUser.domain);
			else
				scriptToRun = string.Format("ChangeInnerTitle('{0}');", XSSHelper.SanitizeForScript(Title));
			
			// Registered through ScriptManager so it also runs after partial UpdatePanel
			// postbacks. The fixed key "UpdateJS" prevents a second registration of the same
			// script within one response.
			ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateJS", "<script type='text/javascript'>" + scriptToRun + "</script>", false);

            // New-event URL for the chosen day, with the date in invariant format plus sharing and
            // friendly-name parameters.
            AddEventButton.NavigateURL = @"frmEvent.aspx?new=true&dt=" + today.ToString("d", CultureInfo.InvariantCulture) + SharingQS + AppendFriendlyName;
            // The URL is embedded in a popup call, then NavigateURL is cleared, so the URL
            // survives only inside the client-side script.
            string popupStr = "OpenNewMessage('" + AddEventButton.NavigateURL + "&popup=true', 600, 500);";
            AddEventButton.ClientSideScriptOnClick = popupStr;
            AddEventButton.NavigateURL = string.Empty;
        }

		/// <summary>
		/// Moves a date to be on the half hour, using proper rounding
		/// </summary>
		/// <param name="dt">The date to change</param>
		/// <returns>the date in the proper format</returns>
		private DateTime EventStartHalfHour(DateTime dt)
		{
			// Rounds down to the half hour and drops seconds: 10:17 becomes 10:00 and 10:45
			// becomes 10:30.
			int minute = dt.Minute;
			// we want to remove the minutes
			if (minute < 30)
				minute = 0;
			else
				minute = 30;

			return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, minute, 0, 0);
		}

		/// <summary>
		/// Moves a date to be on the half hour, using proper rounding
		/// </summary>
		/// <param name="dt">The date to change</param>
		/// <returns>the date in the proper format</returns>
		private DateTime EventStopHalfHour(DateTime dt)
		{
			// Rounds up to the half hour, dropping seconds: 10:00 stays 10:00, 10:10 and 10:30
			// become 10:30, and 10:31 becomes 11:00. AddHours carries into the next day, so 23:45
			// becomes 00:00 the following day.
			int minute = dt.Minute;
			if (minute == 0)
				minute = 0;
			else if (minute <= 30)
				minute = 30;
			else
			{
				minute = 0;
				dt = dt.AddHours(1);
			}

			return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, minute, 0, 0);
		}

		/// <summary>
		/// Binds the day to the table on screen and shows the day view
		/// </summary>
		private void BindDay()
		{
			// Builds the hourly HTML in two passes. The first places each timed event in the
			// lowest-numbered column where it overlaps nothing; the second emits 48 half-hour rows
			// with rowspans sized to each event's rounded length.
			StringBuilder ret = new StringBuilder();
			DayEvent[] events = GetDailyEvents(this.CalNav.SelectedDate);
			ArrayList dueEvents = new ArrayList();
			ArrayList allDayEvents = new ArrayList();
			// build tables
			foreach (DayEvent ev in events)
			{
				ev.Shown = false;
				bool added = false;
				// Starts at -1 because the loop increments before testing a column.
				int level = -1;
				while (true)
				{
					// All-day events go to their own row and never occupy a column.
					if (ev.IsAllDayEvent())
					{
						allDayEvents.Add(ev);
						added = true;
						break;
					}
					level++;
					// Running past the last column leaves level equal to the column count, so a
					// new column is appended below.
					if (dueEvents.Count <= level)
						break;
					bool badEvent = false;
					// Overlap is judged on half-hour-rounded times. Example: A 9:00-10:00 goes to
					// column 0; B 9:30-11:00 overlaps A and goes to column 1; C 10:00-10:30 fits
					// after A in column 0, because A's rounded stop 10:00 is not after C's start.
					foreach (DayEvent curEvent in ((ArrayList)dueEvents[level]))
					{
						// Check to see if event overlaps
						if (EventStopHalfHour(curEvent.EventDateStop) <= EventStartHalfHour(ev.EventDateStart) || 
							EventStopHalfHour(ev.EventDateStop) <= EventStartHalfHour(curEvent.EventDateStart))
							continue;
						badEvent = true;
						break;
					}
					if (!badEvent)
						break;
				}
				if (!added) 
				{
					if (dueEvents.Count <= level)
						dueEvents.Add(new ArrayList());
					((ArrayList)dueEvents[level]).Add(ev);
				}
			}

			ret.Append(@"<table class=""CalHourly"">");

			// Calculate the event width
			int evWidth = dueEvents.Count == 0 ? 97 : (97 / dueEvents.Count) - 1;
			if (evWidth <= 0)
				evWidth = 1;
			int width = 97 - (evWidth * (dueEvents.Count - 1)) - dueEvents.Count;
			if (width <= 0)
				width = 1;


			// make the first row: no hour allocated (all day events)
			string altClass = "Alt";
			// The all-day cell spans 2*Count-1 columns, so the row lines up with the regular rows:
			// with 3 columns, label, spacer, a 5-wide cell and spacer make the same 8 columns as
			// hour, spacer and 3 pairs of event and spacer.
			if (allDayEvents.Count > 0)
			{
				ret.Append(@"<tr class=""CalHourlyAllDay"">");
				ret.AppendFormat(@"<td class=""CalHourlyLeft"">{0}</td>",GlobalStrings.AllDay);
				StringBuilder temp = new StringBuilder();
				foreach (DayEvent ev in allDayEvents)
				{
					temp.AppendFormat("{0}", ev.CreateLink(altClass, false));
		            if (string.IsNullOrEmpty(altClass))
					{
			            altClass = "Alt";
					}
					else
					{
						altClass = string.Empty;
					}
				}
				ret.AppendFormat(@"<td class=""CalHourlyRightAlt"">&nbsp;</td><td class=""CalHourlyRightEventAlt"" width=""97%"" colspan=""{1}"">{0}</td><td class=""CalHourlyRightAlt"">&nbsp;</td>", temp, (dueEvents.Count * 2) - 1);
			}



			// otherEvents tracks the alternating style per column. reservedspace marks [half-hour
			// row, column] cells already covered by a rowspan from above, so no cell is emitted
			// there.
			bool[] otherEvents = new bool[dueEvents.Count];
			bool[,] reservedspace = new bool[48, dueEvents.Count];

			string[] ClassName = new string[] { "CalHourlyRight", "CalHourlyRightAlt" };
			string[] evClassName = new string[] { "CalHourlyRightEvent", "CalHourlyRightEventAlt" };
			// Row i covers half hour i: hour i/2, and the second half when i is odd. Even rows
			// open a new hour and carry the hour label with rowspan 2.
			for (int i = 0; i < 48; i++)
			{
				int half = i % 2;
				int hr = i / 2;
				int level = -1;
				// start a new row
				if (half == 0)
				{
					DateTime hrTm = new DateTime(1, 1, 1, hr, 0, 0);
					string hrText = hrTm.ToString("HH tt", CultureInfo.CurrentCulture);
					// The label keeps the short time text up to the culture's first time separator
					// plus the AM/PM designator. Under en-US, 9:00 AM becomes "9 AM"; the "HH tt"
					// text above remains if this throws.
					try { hrText = hrTm.ToString("t").Split(new string[] { DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture).TimeSeparator }, StringSplitOptions.None)[0] + hrTm.ToString(" tt"); }
					catch { }
					ret.Append(@"<tr>");
					// Clicking the hour opens a new-event popup for that hour. Percent signs are
					// doubled because a javascript: href is percent-decoded before it runs, so
					// existing %xx escapes would otherwise be decoded once.
					string link = "javascript:OpenNewMessage('" + ("frmEvent.aspx?new=true" + SharingQS + TimeFrameQS + @"&Time=" + hr.ToString() + @"&popup=true").Replace("%", "%25") + "', 600, 500);";
					ret.AppendFormat(@"<td class=""CalHourlyLeft"" width=""1%"" rowspan=""2""><a href=""{1}"">{0}</a></td>", hrText, link);
				}
				else
				{
					ret.Append(@"<tr>");
				}
				// If there are not due events then there is one wide column
				if (dueEvents.Count == 0)
					ret.AppendFormat(@"<td class=""{0}"" width=""99%"" colspan=""3"">&nbsp;</td>", ClassName[half]);
				else
					ret.AppendFormat(@"<td class=""{0}"" width=""1%"">&nbsp;</td>", ClassName[half]);
				foreach (ArrayList arr in dueEvents)
				{
					level++;

					// see if the appointment should start here
					int rowSpan = 0;
					StringBuilder evTemp = new StringBuilder();
					foreach (DayEvent curEvent in arr)
					{
						// The event starts in this row when its start falls in this half hour. The
						// hr == 23 clause catches starts from 23:30 on, because (hr + 1) % 24
						// wraps to 0 and the upper bound alone would reject 23:45.
						if (
							// should we start the event?
							((half == 0 && (curEvent.EventDateStart.TimeOfDay >= new TimeSpan(0, hr, 0, 0) &&
							curEvent.EventDateStart.TimeOfDay < new TimeSpan(0, hr, 30, 0))) ||
							(half == 1 && ((curEvent.EventDateStart.TimeOfDay >= new TimeSpan(0, hr, 30, 0) && curEvent.EventDateStart.TimeOfDay < new TimeSpan(0, (hr + 1) % 24, 0, 0)) ||
							(curEvent.EventDateStart.TimeOfDay >= new TimeSpan(0, hr, 30, 0) && hr == 23))))
						)
						{
							// find the HH:30 version of the times
							DateTime hours30Start = EventStartHalfHour(curEvent.EventDateStart);
							DateTime hours30Stop = EventStopHalfHour(curEvent.EventDateStop);


							// calculate the rowspan
							int halves = (int)(hours30Stop - hours30Start).TotalMinutes / 30;
							// make sure the rowspan is set on the current event if we found it
							if (halves - 1 > 0)
							{
								rowSpan = halves - 1;
								// set the reserved space in case this event spans 1 or more rows
								for (int j = 1; j <= halves - 1; j++)
								{
									// overflow event?
									if (j + i < 48)
										reservedspace[i + j, level] = true;
								}
							}
							// Alternates the "Alt" style per column, so consecutive events in one
							// column get different styles.
							evTemp.AppendFormat("{0}", curEvent.CreateLink(otherEvents[level] ? "" : "Alt", false));
							otherEvents[level] = !otherEvents[level];
						}
					}
					string eventClass = ClassName[half];
					if (evTemp.Length == 0)
						evTemp.Append("&nbsp;");
					else
						eventClass = evClassName[half];

					// not reserved space make the event cell
					if (!reservedspace[i,level])
					{
						string rowspan = "";
						if (rowSpan > 0)
							rowspan = @" rowspan=""" + (rowSpan + 1) + @""" ";
						// The last column takes the remainder width computed above; the others
						// take evWidth. The class suffix HourlyRowSpanN carries the rowspan, for
						// example HourlyRowSpan3.
						if (arr != dueEvents[dueEvents.Count - 1])
						{
							string temp = evTemp.ToString();
							ret.AppendFormat(@"<td class=""{3} HourlyRowSpan{4}"" {2} width=""{1}%"">{0}</td>", temp, evWidth, rowspan, eventClass, rowSpan + 1);
						}
						else
						{
							string temp = evTemp.ToString();
							ret.AppendFormat(@"<td class=""{3} HourlyRowSpan{4}"" {2} width=""{1}%"">{0}</td>", temp, width, rowspan, eventClass, rowSpan + 1);
						}
					}
					// put a blank column after the event cell
					ret.AppendFormat(@"<td class=""{0}"" width=""1%"">&nbsp;</td>", ClassName[half]);
				}
				ret.Append(@"</tr>");
			}
			ret.Append(@"</table>");
			// Event names and locations in these links are HTML-encoded inside CreateLink; the
			// table itself is written to the literal as raw HTML.
			dayLiteral.Text = ret.ToString();

		}

        /// <summary>
        /// Binds the days to the multidays repeater for the week and multi-day views
        /// </summary>
        private void BindMultiDays()
        {
            // One row per selected date. Binding a DataTable uses its DefaultView, so the sort on
            // internalDate shows days in date order whatever the selection order.
            DataTable dtDays = new DataTable();
            dtDays.Columns.Add("internalDate", typeof(DateTime));
            dtDays.Columns.Add("dayOfWeek");
            dtDays.Columns.Add("day");
            dtDays.Columns.Add("events");

            dtDays.DefaultView.Sort = "internalDate";

            foreach (RadDate date in this.CalNav.SelectedDates)
            {
                DateTime dt = date.Date;
                DataRow dr = dtDays.NewRow();
                dr["internalDate"] = dt;
                dr["dayOfWeek"] = dt.Date.ToString("dddd", CultureInfo.CurrentCulture);
                // The day header links to the day view for that date, with the date in invariant
                // format and the sharing parameters.
                dr["day"] = @"<a href=""" + @"frmOverview.aspx?dt=" + dt.Date.ToString("d", CultureInfo.InvariantCulture) + SharingQS + @""">" + dt.ToString("MMM d", CultureInfo.CurrentCulture) + @"</a>";
                // Events are listed with their times (ShowTime true), alternating the "Alt" style;
                // a day without events gets a non-breaking space.
                DayEvent[] evs = GetDailyEvents(dt);
                if (evs.Length > 0)
                {
                    StringBuilder temp = new StringBuilder();
                    string altClass = "Alt";
                    foreach (DayEvent ev in evs)
                    {
						temp.Append(ev.CreateLink(altClass, true));

		                if (string.IsNullOrEmpty(altClass))
						{
			                altClass = "Alt";
						}
						else
						{
							altClass = string.Empty;
						}
                    }
                    dr["events"] = temp.ToString();
                }
                else
                {
                    dr["events"] = "&nbsp;";
                }
                dtDays.Rows.Add(dr);
            }

			multiDaysRepeater.DataSource = dtDays;
			multiDaysRepeater.DataBind();
        }

        /// <summary>
        /// Returns true if one day is currently selected
        /// </summary>
        /// <returns>True if one day is selected, otherwise false</returns>
        private bool IsDaySelected()
        {
            // Exactly one selected date.
            if (this.CalNav.SelectedDates.Count == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if the selected dates are for a specific week
        /// </summary>
        /// <returns>True if the selected dates are a week, otherwise false</returns>
        private bool IsWeekSelected()
        {
            // Exactly seven dates, the first a Sunday and the seventh a Saturday six days later.
            // This depends on selection order: Sunday 2 to Saturday 8 in order passes.
            if (this.CalNav.SelectedDates.Count == 7 && this.CalNav.SelectedDates[0].Date.DayOfWeek == DayOfWeek.Sunday && this.CalNav.SelectedDates[6].Date.DayOfWeek == DayOfWeek.Saturday)
            {
                if (this.CalNav.SelectedDates[6].Date == this.CalNav.SelectedDates[0].Date.AddDays(6))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the selected dates represent a specific month
        /// </summary>
        /// <returns>True if the selected dates represent a month, otherwise false</returns>
        private bool IsMonthSelected()
        {
            // An empty selection counts as a month, which is also what an unrecognised range
            // parameter produces.
            if (this.CalNav.SelectedDates.Count == 0)
                return true;
            bool[] dates = new bool[31];
            // Year and month folded into one number, year*12 + month-1: March 2024 gives 24290.
            // Any date from a different month returns false.
            int yearMonth = 0;
            foreach (RadDate date in this.CalNav.SelectedDates)
            {
                DateTime dt = date.Date;
                if (yearMonth == 0)
                    yearMonth = dt.Month - 1 + dt.Year * 12;
                else if (yearMonth != (dt.Month - 1 + dt.Year * 12))
                    return false;
                // Duplicate dates simply set the same slot again.
                dates[dt.Day - 1] = true;
            }
            // Decodes the month back (24290/12 = 2024, 24290%12+1 = 3) and requires every day of
            // it. February 2024 needs all 29 days; slots 30 and 31 are ignored.
            for (int i = 0; i < DateTime.DaysInMonth(yearMonth / 12, (yearMonth % 12) + 1); i++)
            {
                if (dates[i] == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Setup the outlook button
        /// </summary>
        private void SetupOutlookButton()
        {
            // The share connector is looked up under "Calendar_" plus the calendar name; an empty
            // name gives "Calendar_".
            string type = "calendar";
            string framework = this.CalendarName;
            string user = this.Request.QueryString["user"];
            ShareConnectorData share = WebHelper.Current.GetUsersShareConnector(Global.CurrentUser, SharingItem.Calendar, "Calendar_" + framework);
            
            // On a shared resource without a connector the button is hidden and no script is set.
            if (share == null && WebHelper.Current.IsSharedResource)
            {
                OutlookButton.Visible = false;
                return;
            }

            // For one's own calendar the label is the localized "my calendar" text; for another
            // user's it is the connector's friendly name, or empty without a connector.
            string friendly = string.IsNullOrEmpty(user) ? GlobalStrings.MyCalendar : share == null ? "" : share.FriendlyName;
            // Every argument is sanitized because each sits in a single-quoted JavaScript string.
            OutlookButton.ClientSideScriptOnClick = string.Format(@"javascript: OpenPopup('{0}','{1}','{2}','{3}')", XSSHelper.SanitizeForScript(type), XSSHelper.SanitizeForScript(framework), XSSHelper.SanitizeForScript(user), XSSHelper.SanitizeForScript(friendly));
        }

        /// <summary>
        /// Handle the refresh button click event
        /// </summary>
        /// <param name="sender">Object invoking the click event</param>
        /// <param name="e">Arguments for the event</param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            // Re-renders with the current selection; calData is read anew for this request.
            UpdateVisibleCalendars();
        }

        /// <summary>
        /// Handle the right click menu being clicked
        /// </summary>
        /// <param name="sender">Object invoking the event</param>
        /// <param name="args">Arguments for the event</param>
        private void rightClickMenu_Clicked(object sender, EvbeDex.HyperControls.MenuClickedEventArgs args)
        {
            switch (args.ClickedItem.Value)
            {
                case "delete":
                    // The server re-checks access, so a delete posted without Full access does
                    // nothing.
                    if (m_access < ShareAccess.Full)
                        break;
                    // MenuID carries the UID of the targeted event, compared directly with each
                    // event's UID.
                    string deleteId = MenuID.Value;
                    VCalendar deletedInvitation = null;
                    // The first event with that UID is parsed before removal so its invitation can
                    // be cancelled. The break right after Remove is required, since continuing a
                    // foreach over a modified collection throws.
                    foreach (CalendarEventData calendarEvent in this.calData.Events)
                    {
                        if (calendarEvent.UID == deleteId)
                        {
						    deletedInvitation = VCalendar.Parse(calendarEvent.Data);
		                    this.calData.Events.Remove(calendarEvent);
                            break;
                        }
                    }
					if (deletedInvitation != null)
						EventInvitation.CancelInvitation(deletedInvitation);
                    // The whole calendar, minus the removed event, is written back under the
                    // resource owner's name, even when no event matched.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, this.CalendarName, this.calData);
					// Clearing the cache makes the re-render below reload the events from the
					// store.
					this._calData = null;
                    UpdateVisibleCalendars();
                    break;
                case "edit":
                    // Opens the edit page for the same UID in the same window, keeping the sharing
                    // and time-frame parameters.
                    Response.Redirect("frmEvent.aspx?edit=" + MenuID.Value + SharingQS + TimeFrameQS);
                    break;
            }
        }

        /// <summary>
        /// Handle the previous image button click event
        /// </summary>
        /// <param name="sender">Object invoking the click event</param>
        /// <param name="e">Arguments for the event</param>
        private void PreviousImageButton_Click(object sender, EventArgs e)
        {
            // Month: the main calendar moves one month before the navigator's focus, every day of
            // that month is selected, and the navigator is focused on the 15th.
            // CalNav_SelectionChanged is called directly, with null arguments, to rebuild the
            // view.
            if (IsMonthSelected())
            {
                this.MainCalendar.FocusedDate = this.CalNav.FocusedDate.AddMonths(-1);
                DateTime selectedMonth = this.MainCalendar.FocusedDate;
                this.CalNav.SelectedDates.Clear();
                for (int i = 1; i <= DateTime.DaysInMonth(selectedMonth.Year, selectedMonth.Month); i++)
                {
                    this.CalNav.SelectedDates.Add(new RadDate(new DateTime(selectedMonth.Year, selectedMonth.Month, i)));
                }
                this.CalNav.FocusedDate = new DateTime(selectedMonth.Year, selectedMonth.Month, 15);
                CalNav_SelectionChanged(null, null);
            }
            else if (IsDaySelected())
            {
                // Day: steps one day back from the main calendar's focus, which
                // UpdateVisibleCalendars set to the selected date.
                DateTime day = this.MainCalendar.FocusedDate.AddDays(-1);
                this.CalNav.SelectedDates.Clear();
                this.CalNav.SelectedDates.Add(new RadDate(day));
                this.CalNav.FocusedDate = day;
                CalNav_SelectionChanged(null, null);
            }
            else if (IsWeekSelected())
            {
                // Week: selects the seven days starting seven days before the main calendar's
                // focus.
                DateTime dt = this.MainCalendar.FocusedDate.AddDays(-7);
                this.CalNav.SelectedDates.Clear();
                for (int i = 0; i < 7; i++)
                    this.CalNav.SelectedDates.Add(new RadDate(dt.AddDays(i)));
                this.CalNav.FocusedDate = dt;
                CalNav_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Handle the next image button click event
        /// </summary>
        /// <param name="sender">Object invoking the click event</param>
        /// <param name="e">Arguments for the event</param>
        private void NextImageButton_Click(object sender, EventArgs e)
        {
            // Mirror of the previous-button handler in the forward direction; each branch ends by
            // rebuilding through CalNav_SelectionChanged.
            if (IsMonthSelected())
            {
                this.MainCalendar.FocusedDate = this.CalNav.FocusedDate.AddMonths(1);
                DateTime selectedMonth = this.MainCalendar.FocusedDate;
                this.CalNav.SelectedDates.Clear();
                for (int i = 1; i <= DateTime.DaysInMonth(selectedMonth.Year, selectedMonth.Month); i++)
                {
                    this.CalNav.SelectedDates.Add(new RadDate(new DateTime(selectedMonth.Year, selectedMonth.Month, i)));
                }
                this.CalNav.FocusedDate = new DateTime(selectedMonth.Year, selectedMonth.Month, 15);
                CalNav_SelectionChanged(null, null);
            }
            else if (IsDaySelected())
            {
                DateTime day = this.MainCalendar.FocusedDate.AddDays(1);
                this.CalNav.SelectedDates.Clear();
                this.CalNav.SelectedDates.Add(new RadDate(day));
                this.CalNav.FocusedDate = day;
                CalNav_SelectionChanged(null, null);
            }
            else if (IsWeekSelected())
            {
                DateTime dt = this.MainCalendar.FocusedDate.AddDays(1);
                this.CalNav.SelectedDates.Clear();
                for (int i = 0; i < 7; i++)
                    this.CalNav.SelectedDates.Add(new RadDate(dt.AddDays(6 + i)));
                this.CalNav.FocusedDate = dt;
                CalNav_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Event fired when the date is rendered on the calendar preview
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">Details of the render</param>
        private void CalPreview_DayRender(object sender, Telerik.Web.UI.Calendar.DayRenderEventArgs e)
        {
            // Days outside the preview's focused month use the disabled style. Days with events
            // use the bold styles, and today takes precedence over selection.
            int month = this.CalPreview.FocusedDate.Month;
            StringBuilder cellContentBuilder = new StringBuilder();

            // Called for each cell the preview draws; the first call in a request triggers the
            // preload.
            DayEvent[] evArr = GetDailyEvents(e.Day.Date);
            if (evArr.Length > 0)
            {
                string cellClass = "CalDayBold";
                if (e.Day.Date.Month != month)
                    cellClass = "CalDayBoldDisabled";
                else if (e.Day.Date == this.UsersNow.Date)
                    if (e.Day.IsSelected)
                        cellClass = "CalDayTodayHover";
                    else
                        cellClass = "CalDayToday";
                else if (e.Day.IsSelected)   
                    cellClass = "CalDayBoldHover";
                cellContentBuilder.AppendFormat(@"<div class=""{0}"">", cellClass);
                cellContentBuilder.Append(e.Day.Date.Day);
                cellContentBuilder.AppendFormat(@"</div>");
            }
            else
            {
                string cellClass = "CalDay";
                if (e.Day.Date.Month != month)
                    cellClass = "CalDayDisabled";
                else if (e.Day.Date == this.UsersNow.Date)
                    cellClass = "CalDayToday";
                else if (e.Day.IsSelected)
                    cellClass = "CalDayHover";
                cellContentBuilder.AppendFormat(@"<div class=""{0}"">", cellClass);
                cellContentBuilder.Append(e.Day.Date.Day);
                cellContentBuilder.AppendFormat(@"</div>");
            }

            e.Cell.Text = cellContentBuilder.ToString();
		}

        /// <summary>
        /// Event fired when the date is rendered on the main calendar
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">Details of the render</param>
		private void MainCalendar_DayRender(object sender, Telerik.Web.UI.Calendar.DayRenderEventArgs e)
		{
			// Each main-calendar cell gets a day link to the day view followed by all of that
			// day's events.
			StringBuilder ret = new StringBuilder();
			DayEvent[] events = GetDailyEvents(e.Day.Date);
			string cellClass = "CalMainDay";
			if (e.Day.Date == this.UsersNow.Date)
				cellClass = "CalMainDayToday";

            // Cells inside the focused month get CSS class "a", the others "n".
            if (e.Day.Date.Month == this.MainCalendar.FocusedDate.Month)
                e.Cell.CssClass = "a";
            else
                e.Cell.CssClass = "n";

            // The first cell rendered in the request and every 1st of a month show the month name,
            // for example "March 1". firstDayRendered is per page instance, so this resets on each
            // request.
            if (!this.firstDayRendered || e.Day.Date.Day == 1)
            {
                this.firstDayRendered = true;
                ret.AppendFormat(@"<div class=""{4}""><a href=""frmOverview.aspx?dt={2}{3}"">{1:MMMM} {0}</a></div>", e.Day.Date.Day, e.Day.Date, e.Day.Date.ToString("d", CultureInfo.InvariantCulture), SharingQS, cellClass);
            }
			else
			    ret.AppendFormat(@"<div class=""{3}""><a href=""frmOverview.aspx?dt={1}{2}"">{0}</a></div>", e.Day.Date.Day, e.Day.Date.ToString("d", CultureInfo.InvariantCulture), SharingQS, cellClass);

			// fill contents
			if (events.Length > 0)
			{
				string altClass = "Alt";
				foreach (DayEvent ev in events)
				{
					// Event styles alternate between "Alt" and none, starting with "Alt" in each
					// cell.
					ret.Append(ev.CreateLink(altClass, false));

					if (string.IsNullOrEmpty(altClass))
					{
						altClass = "Alt";
					}
					else
					{
						altClass = "";
					}
				}
			}

			e.Cell.Text = ret.ToString();

		}
        
        private bool firstDayRendered = false;

        /// <summary>
        /// Gets or sets the currently starting view dates
        /// </summary>
        private DateTime LastViewingAreaStart
        {
            get
            {
                // Stored in session, so it survives between requests. Without a stored value,
                // UsersNow is used.
                if (Session["LastCalendarViewingAreaStart"] == null)
                    return this.UsersNow;
                return (DateTime)Session["LastCalendarViewingAreaStart"];
            }
            set
            {
                Session["LastCalendarViewingAreaStart"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the currently ending view dates
        /// </summary>
        private DateTime LastViewingAreaEnd
        {
            get
            {
                if (Session["LastViewingAreaEnd"] == null)
                    return this.UsersNow;
                return (DateTime)Session["LastViewingAreaEnd"];
            }
            set
            {
                Session["LastViewingAreaEnd"] = value;
            }
        }

        /// <summary>
        /// Handle the day rendering on the navigation calendar
        /// </summary>
        /// <param name="sender">Object that is the sender</param>
        /// <param name="e">Event arguments for the event</param>
        private void CalNav_DayRender(object sender, Telerik.Web.UI.Calendar.DayRenderEventArgs e)
        {
            // Same styling rules as the preview calendar, measured against the navigator's focused
            // month.
            int month = this.CalNav.FocusedDate.Month;
            StringBuilder cellContentBuilder = new StringBuilder();

            DayEvent[] evArr = GetDailyEvents(e.Day.Date);
            if (evArr.Length > 0)
            {
                string cellClass = "CalDayBold";
                if (e.Day.Date.Month != month)
                    cellClass = "CalDayBoldDisabled";
                else if (e.Day.Date == this.UsersNow.Date)
                    if (e.Day.IsSelected)
                        cellClass = "CalDayTodayHover";
                    else
                        cellClass = "CalDayToday";
                else if (e.Day.IsSelected)   
                    cellClass = "CalDayBoldHover";
                cellContentBuilder.AppendFormat(@"<div class=""{0}"">", cellClass);
                cellContentBuilder.Append(e.Day.Date.Day);
                cellContentBuilder.AppendFormat(@"</div>");
            }
            else
            {
                string cellClass = "CalDay";
                if (e.Day.Date.Month != month)
                    cellClass = "CalDayDisabled";
                else if (e.Day.Date == this.UsersNow.Date)
                    cellClass = "CalDayToday";
                else if (e.Day.IsSelected)
                    cellClass = "CalDayHover";
                cellContentBuilder.AppendFormat(@"<div class=""{0}"">", cellClass);
                cellContentBuilder.Append(e.Day.Date.Day);
                cellContentBuilder.AppendFormat(@"</div>");
            }

            e.Cell.Text = cellContentBuilder.ToString();
        }

        /// <summary>
        /// Handle update the calendar preview when the view changes between month, week, and day view
        /// </summary>
        /// <param name="sender">Object that is the sender</param>
        /// <param name="e">Event arguments for the event</param>
        private void CalNav_DefaultViewChanged(object sender, Telerik.Web.UI.Calendar.DefaultViewChangedEventArgs e)
        {
            // Keeps the preview one month after the navigator, pinned to day 15, whenever the
            // navigator changes month.
            this.CalPreview.FocusedDate = this.CalNav.FocusedDate.AddMonths(1);
            this.CalPreview.FocusedDate = new DateTime(this.CalPreview.FocusedDate.Year, this.CalPreview.FocusedDate.Month, 15);
        }

        /// <summary>
        /// Fires when the navigation calendar selection changes
        /// </summary>
        /// <param name="sender">Object that is the sender</param>
        /// <param name="e">Event arguments for the event</param>
        private void CalNav_SelectionChanged(object sender, Telerik.Web.UI.Calendar.SelectedDatesEventArgs e)
        {
            // Any selection change, including the direct calls from the previous/next handlers,
            // rebuilds the view.
            UpdateVisibleCalendars();
        }

        /// <summary>
        /// Gets a query string variable for which the calendar to refer to
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                // Present but empty still yields "&friendlyName=". The value is HTML-encoded
                // before being placed in the new-event URL.
                string friendlyName = Request.QueryString["friendlyName"];
                if (friendlyName != null)
                    return "&friendlyName=" + HttpUtility.HtmlEncode(friendlyName);
                return "";
            }
        }


		/// <summary>
		/// Defines a structure that represents a single event
		/// </summary>
		public class DayEvent : IComparable
		{
			/// <summary>
			/// Starting time of the event
			/// </summary>
			public DateTime EventDateStart;
			/// <summary>
			/// Stopping time of the event
			/// </summary>
			public DateTime EventDateStop;
			/// <summary>
			/// Name of the event
			/// </summary>
			public string Name;
			/// <summary>
			/// Url for the link on the event
			/// </summary>
			public string Link;
			/// <summary>
			/// Location of the event
			/// </summary>
			public string Location;
			/// <summary>
			/// Icon to be shown by the event name
			/// </summary>
			public string icon;
			/// <summary>
			/// Title applied to the event, usually used for tooltip values
			/// </summary>
			public string title;
			/// <summary>
			/// Gets or sets the guid for the event
			/// </summary>
			public string guid;
			/// <summary>
			/// Whether the event has already been shown
			/// </summary>
			public bool Shown;
			/// <summary>
			/// Parameterless constructor; all fields keep their defaults until assigned.
			/// </summary>
			public DayEvent() { }

			/// <summary>
			/// Constructs a new DayEvent class
			/// </summary>
			/// <param name="eventDateStart">Starting time of the event</param>
			/// <param name="eventDateStop">Stopping time of the event</param>
			/// <param name="name">Name of the event</param>
			/// <param name="link">Url for the link on the event</param>
			/// <param name="location">Location of the event</param>
			/// <param name="icon">Icon to be shown by the event name</param>
			public DayEvent(string guid, DateTime eventDateStart, DateTime eventDateStop, string name, string location, string icon, string link, string title)
			{
				// Stores the values as given; the title can later be replaced by CreateLink.
				EventDateStart = eventDateStart;
				EventDateStop = eventDateStop;
				Name = name;
				Link = link;
				this.title = title;
				this.guid = guid;
				Location = location;
				this.icon = icon;
			}
			/// <summary>
			/// Creates a link for the calendar page
			/// </summary>
			/// <param name="AltClassName">An optional string of classes that will be added to the HTML</param>
			/// <param name="ShowTime">Whether or not to show the event time at the start of the event</param>
			/// <returns>The HTML to represent the event</returns>
			public string CreateLink(string AltClassName, bool ShowTime)
			{
				// The name is HTML-encoded before word-break tags are inserted, so markup in event
				// names is shown as text.
				string displayName = EvbeDex.Common.TextHelper.InsertWBRsIntoHtml(HttpUtility.HtmlEncode(Name), 4);

				string tempLocation = "";
				if (!string.IsNullOrEmpty(Location))
				{
					tempLocation = " <span class=\"CalTextLocation\">(" + HttpUtility.HtmlEncode(Location) + ")</span>";
				}

				// The guid is script-sanitized and then attribute-encoded, because it sits in a
				// single-quoted JS string inside a double-quoted attribute.
				string scriptGuid = HttpUtility.HtmlAttributeEncode(XSSHelper.SanitizeForScript(guid));
				// This text becomes part of a composite format string, so braces in the guid are
				// doubled: "{ab}" becomes "{{ab}}" and prints as "{ab}". The {1} placeholder
				// receives Link.
				string clickHandler = "onclick=\"OpenUniqueNewMessage('{1}&popup=true', 600, 500, '" + scriptGuid.Replace("{", "{{").Replace("}", "}}") + "');\"";

                // Every branch overwrites the title field, replacing the tooltip passed to the
                // constructor with one built from the name, the location and, for timed events,
                // the times.
                if (IsAllDayEvent())
                {
                    title = Name + " (" + Location + ")";
                    return string.Format("<div class=\"CalHourlyAllDay\"><a oncontextmenu=\"return ShowRightClick(event, '{6}');\" " + clickHandler + " title=\"{5}\"><div class=\"CalText{3}\">{2}{0}{4}</div></a></div>", displayName, Link, icon, AltClassName, tempLocation, HttpUtility.HtmlAttributeEncode(title), scriptGuid);
                }
                else if (EventDateStart.TimeOfDay == EventDateStop.TimeOfDay)
                {
                    title = string.Format("[{0:t}] ", EventDateStart) + Name + " (" + Location + ")";
                    if (ShowTime)
                    {
                        return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{7}');\" " + clickHandler + " title=\"{6}\"><div class=\"CalText{4}\">{3}<span class=\"CalTextTime\">{2:t}:</span> {0}{5}</div></a>", displayName, Link, EventDateStart, icon, AltClassName, tempLocation, HttpUtility.HtmlAttributeEncode(title), scriptGuid);
                    }
                    else
                    {
                        return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{7}');\" " + clickHandler + " title=\"{6}\"><div class=\"CalText{4}\">{3}{0}{5}</div></a>", displayName, Link, EventDateStart, icon, AltClassName, tempLocation, HttpUtility.HtmlAttributeEncode(title), scriptGuid);
                    }
                }
                else
                {
                    // Otherwise a start-stop range is shown, for example "9:00 AM - 10:00 AM:"
                    // when ShowTime is true.
                    title = string.Format("[{0:t} - {1:t}] ", EventDateStart, EventDateStop) + Name + " (" + Location + ")";
                    if (ShowTime)
                    {
                        return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{8}');\" " + clickHandler + " title=\"{7}\"><div class=\"CalText{5}\">{4}<span class=\"CalTextTime\">{2:t} - {3:t}:</span> {0}{6}</div></a>", displayName, Link, EventDateStart, EventDateStop, icon, AltClassName, tempLocation, HttpUtility.HtmlAttributeEncode(title), scriptGuid);
                    }
                    else
                    {
                        return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{8}');\" " + clickHandler + " title=\"{7}\"><div class=\"CalText{5}\">{4}{0}{6}</div></a>", displayName, Link, EventDateStart, EventDateStop, icon, AltClassName, tempLocation, HttpUtility.HtmlAttributeEncode(title), scriptGuid);
                    }
                }
			}
            /// <summary>
            /// Determines if an event is an all day event
            /// </summary>
            /// <returns>True if the event should be considered an all day event</returns>
			public bool IsAllDayEvent()
			{
				// True only for spans starting and ending at midnight on different dates: 1 March
				// 00:00 to 2 March 00:00 is all-day, while 1 March 00:00 to 1 March 23:59 is not.
				if (EventDateStart.Date != EventDateStop.Date && EventDateStart.TimeOfDay == new TimeSpan(0,0,0) && EventDateStop.TimeOfDay == new TimeSpan(0,0,0))
					return true;
				return false;
			}
            
            /// <summary>
            /// Compares two day events for sorting purposes
            /// </summary>
            /// <param name="obj">The event to compare against</param>
            /// <returns>the comparison between objects</returns>
			public int CompareTo(object obj)
			{
				// Anything that is not a DayEvent compares as equal; otherwise events are ordered
				// by start time only.
				DayEvent evMatch = obj as DayEvent;
				if (evMatch == null)
					return 0;
				return this.EventDateStart.CompareTo(evMatch.EventDateStart);
			}
		}

	}
}
