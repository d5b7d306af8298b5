namespace RenbeRix.Main.Alerts
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ZallaLio.Common;
    using ZallaLio.Config;
    using ZallaLio.Config.Calendaring;
    using ZallaLio.RemoteInterface.DataClasses;
    using EvbeDex.Events;
    using EvbeDex.HyperControls;
    using EvbeDex.Web;
    using EvbeDex.Web.WebControls;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Users;
    using UserCache = RenbeRix.HelperClasses.Users.UserCache;
    using MenuItem = EvbeDex.Web.WebControls.MenuItem;
    using MenuClickedEventArgs = EvbeDex.Web.WebControls.MenuClickedEventArgs;
    using VCalendar = EvbeDex.Standards.Calendaring.VCalendar;
    #endregion
    
    /// <summary>
    /// This is the reminder popup window that gets displayed whenever a reminder is triggered.
    /// </summary>
    public partial class frmAlertPopup : CustomPage
    {
        private int totalReminders;

        #region Properties
        /// <summary>
        /// Tells the page if it should hide the background color of the user grid
        /// </summary>
        public string UserGridCount
        {
            get { return HyperGridUser.rowIds.Count != 0 ? "hide" : ""; }
        }

        /// <summary>
        /// Tells the page if it should hide the background color of the domain grid
        /// </summary>
        public string DomainGridCount
        {
            get { return HyperGridDomain.rowIds.Count != 0 ? "hide" : ""; }
        }

        /// <summary>
        /// Tells the page if it should hide the background color of the system grid
        /// </summary>
        public string SystemGridCount
        {
            get { return HyperGridSystem.rowIds.Count != 0 ? "hide" : ""; }
        }

        /// <summary>
        /// Tells the page if it should hide the background color of the snooze grid
        /// </summary>
        public string SnoozeGridCount
        {
            get { return HyperGridSnooze.rowIds.Count != 0 ? "hide" : ""; }
        }
        #endregion

        /// <summary>
        /// Wrapper to determine which popup level we are on. True If System Level, False for any other level
        /// </summary>
        private bool systemLevel
        {
            get { return TabStrip.SelectedTabID == tabSystem.ClientID; }
        }

        /// <summary>
        /// Wrapper to determine which popup level we are on. True If Domain Level, False for any other level
        /// </summary>
        private bool domainLevel
        {
            get { return TabStrip.SelectedTabID == tabDomain.ClientID; }
        }

        /// <summary>
        /// Wrapper to determine if we are on the snooze tab.
        /// </summary>
        private bool snoozeLevel
        {
            get { return TabStrip.SelectedTabID == tabSnooze.ClientID; }
        }

        /// <summary>
        /// The HyperGrid sort string.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastAlertPopupSortString"] == null)
                {
                    return "Time desc";
                }

                return (string)Session["LastAlertPopupSortString"];
            }
            set
            {
                Session["LastAlertPopupSortString"] = value;
            }
        }

        /// <summary>
        /// Code to override when the page initializes
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnInit(EventArgs e)
        {
            btnDismiss.Click += btnDismiss_Click;
            btnDismissAll.Click += btnDismissAll_Click;
            menuReminder.Clicked += menuReminder_Clicked;
            HyperGridUser.SortChanged += HyperGrid1_SortChanged;
            HyperGridDomain.SortChanged += HyperGrid1_SortChanged;
            HyperGridSystem.SortChanged += HyperGrid1_SortChanged;
            HyperGridSnooze.SortChanged += HyperGrid1_SortChanged;

            base.OnInit(e);
        }

        /// <summary>
        /// Gets a reference to the current HyperGrid.
        /// </summary>
        /// <returns>The current HyperGrid.</returns>
        private HyperGrid GetHyperGrid()
        {
            if (snoozeLevel)
            {
                return HyperGridSnooze;
            }

            if (systemLevel)
            {
                return HyperGridSystem;
            }

            if (domainLevel)
            {
                return HyperGridDomain;
            }

            return HyperGridUser;
        }

        /// <summary>
        /// Event called when an item is selected from the snooze menu
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">Click args.</param>
        private void menuReminder_Clicked(object sender, MenuClickedEventArgs args)
        {
            if (args.ClickedItem == null || snoozeLevel)
            {
                GenerateGrids();
                return;
            }

            var minutes = int.Parse(args.ClickedItem.Value);
            var list = GetPopupAlerts();
            foreach (var reminder in new List<PopupAlertItem>(list))
            {
                foreach (var guid in GetHyperGrid().CheckedRows)
                {
                    if (reminder.Guid == guid || reminder.Guid == null)
                    {
                        reminder.SnoozeTimeUTC = DateTime.UtcNow.AddMinutes(minutes);
                    }
                }
            }

            SetPopupAlerts(list);
            GenerateGrids();
        }

        /// <summary>
        /// Event handler for when the dismiss reminder button is clicked.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void btnDismiss_Click(object sender, EventArgs e)
        {
            bool isAdmin = Global.CurrentAdmin != null;
            var checkedRows = GetHyperGrid().CheckedRows;
            if (snoozeLevel)
            {
                if (isAdmin)
                {
                    var alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentAdmin).Where(pai => !checkedRows.Contains(pai.Guid)).ToList();
                    RemoteWrapper.SetSystemPopupAlerts(Global.CurrentAdmin, alerts);
                    UserCache.RemoveCachedItem("activealerts--systemadmin");
                }
                else
                {
                    var alerts = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain).Where(pai => !checkedRows.Contains(pai.Guid));
                    RemoteWrapper.SetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain, alerts.ToList());

                    alerts = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(pai => !checkedRows.Contains(pai.Guid));
                    RemoteWrapper.SetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress, alerts.ToList());
                }
            }
            else
            {
                var list = GetPopupAlerts();
                foreach (var reminder in new List<PopupAlertItem>(list))
                {
                    foreach (var guid in checkedRows)
                    {
                        if (reminder.Guid == guid || reminder.Guid == null)
                        {
                            list.Remove(reminder);
                        }
                    }
                }

                SetPopupAlerts(list);
                if (isAdmin)
                {
                    UserCache.RemoveCachedItem("activealerts--systemadmin");
                }
            }

            GenerateGrids();
        }
        
        /// <summary>
        /// Event handler for when the dismiss all button is clicked.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void btnDismissAll_Click(object sender, EventArgs e)
        {
            bool isAdmin = Global.CurrentAdmin != null;
            if (snoozeLevel)
            {
                if (isAdmin)
                {
                    var alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentAdmin).Where(pai => DateTime.UtcNow > pai.SnoozeTimeUTC).ToList();
                    RemoteWrapper.SetSystemPopupAlerts(Global.CurrentAdmin, alerts);
                    UserCache.RemoveCachedItem("activealerts--systemadmin");
                }
                else
                {
                    var alerts = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain).Where(pai => DateTime.UtcNow > pai.SnoozeTimeUTC);
                    RemoteWrapper.SetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain, alerts.ToList());

                    alerts = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(pai => DateTime.UtcNow > pai.SnoozeTimeUTC);
                    RemoteWrapper.SetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress, alerts.ToList());
                }
            }

            // Not on the snooze tab, just dismiss all alerts of the current level
            else
            {
                SetPopupAlerts(new List<PopupAlertItem>());
                if (isAdmin)
                {
                    UserCache.RemoveCachedItem("activealerts--systemadmin");
                }
            }

            GenerateGrids();

            ScriptManager.RegisterStartupScript(Page, GetType(), "closeme", "ClosePopup();", true);
        }

        /// <summary>
        /// Code to override the behavior on pre render so we can go ahead and do some load stuff first
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnPreRender(EventArgs e)
        {
            if (!IsPostBack)
            {
                for (int i = 0; i < TabStrip.Tabs.Count; i++)
                {
                    if (TabStrip.Tabs[i].Visible)
                    {
                        TabStrip.SelectedIndex = i;
                        break;
                    }
                }
            }

            base.OnPreRender(e);

            string remindersText = GlobalStrings.Reminders;
            if (totalReminders > 0)
            {
                remindersText = string.Format("{0} ({1})", remindersText, totalReminders);
            }

            // Update the window title
            Title = remindersText;

            // Update the reminders text on the main page
            ScriptManager.RegisterStartupScript(Page, GetType(), "remindersText", "if (window.opener) { var el = window.opener.parent.document.getElementById('HeaderAlertsLink'); if (el) el.innerHTML = '" + remindersText + "'; }", true);
            if (!string.IsNullOrEmpty(Global.CurrentUser.EmailAddress))
            {
                UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());
            }
            if (!string.IsNullOrEmpty(Global.CurrentUser.Domain))
            {
                UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.Domain.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Event handler for when the sort order of the HyperGrid is changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Parameters</param>
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrids();
        }

        /// <summary>
        /// Prepares the dropdown menu with the snooze options
        /// </summary>
        private void SetupSnoozeList()
        {
            string hourFormat = GlobalStrings.HourFormatString;
            string hoursFormat = GlobalStrings.HoursFormatString;
            string minutesFormat = GlobalStrings.MinutesFormatString;
            string daysFormat = GlobalStrings.DaysFormatString;

            // Set by key: while the language files are absent, the texts are their ids and repeat.
            var dict = new Dictionary<string, TimeSpan>
            {
                [string.Format(minutesFormat, 15)] = 15.Minutes(),
                [string.Format(hourFormat, 1)] = 1.Hours(),
                [string.Format(hoursFormat, 4)] = 4.Hours(),
                [string.Format(hoursFormat, 24)] = 24.Hours(),
                [string.Format(daysFormat, 2)] = 2.Days(),
            };

            foreach (var item in dict)
            {
                menuSnooze.Items.Add(new MenuItem() { Text = item.Key, Value = item.Value.TotalMinutes.ToString() });
            }
        }

        #region Methods
        /// <summary>
        /// Load method for page, ran on each postback
        /// </summary>
        /// <param name="sender">Who sent this event</param>
        /// <param name="e">Our arguments</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            SetupSnoozeList();
            ScriptManager.GetCurrent(Page).EnablePageMethods = true;
            TabStrip.Options.TabChanged = "TabChanged";
            Title = GlobalStrings.Reminders;
            (Master as EvbeDex.MasterPages.V5.Inner).ForceHideHeaderPanel = true;

            // On a new page load, we will just refresh the grids
            if (!IsPostBack)
            {
                GenerateGrids();
            }
        }

        /// <summary>
        /// Retrieves the body text of the specific alert
        /// </summary>
        /// <param name="level">The level of the alert</param>
        /// <param name="guid">The unique id of the alert</param>
        /// <returns>The text body of the alert</returns>
        [WebMethod(true)]
        public static string GetReminderText(string level, string guid)
        {
            List<PopupAlertItem> alerts = null;
            if (level == "snooze")
            {
                if (Global.CurrentAdmin != null)
                {
                    alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentAdmin);
                }
                else
                {
                    alerts = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain).Concat(RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress)).ToList();
                }
            }
            else if (level == "system")
            {
                alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentAdmin);
            }
            else if (level == "domain")
            {
                alerts = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain);
            }
            else
            {
                alerts = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }

            PopupAlertItem alert = alerts.FirstOrDefault(r => r.Guid == guid);
            if (alert == null)
            {
                return "";
            }

            string actions = "";
            if (!string.IsNullOrEmpty(alert.relatedUrl))
            {
                var relatedUrl = string.Format(alert.relatedUrl, WebPath.VirtualAppPath);
                actions += "<a href='" + relatedUrl + "'class=\"button\" onclick='OpenNewMessage(\"" + relatedUrl + "\", 800,600); return false;'>" + GlobalStrings.ViewRelatedItem + "</a>";
            }

            return actions + "<b>" + HttpUtility.HtmlEncode(alert.Subject) + "</b><br />" + HttpUtility.HtmlEncode(alert.Text)?.Replace("\r\n", "<br />");
        }

        /// <summary>
        /// Gets the supplied HyperGrid ready to display using the current sort settings.
        /// </summary>
        /// <param name="HyperGrid1">HyperGrid1</param>
        private void SetupGrid(HyperGrid HyperGrid1)
        {
            HyperGrid1.SortString = SortString;
            HyperGrid1.Columns.Clear();
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("Guid"));
            HyperGrid1.AddColumn(new HGDataColumn("Subject", GlobalStrings.Subject)).EnableSorting("Subject asc", "Subject desc");
            HyperGrid1.AddColumn(new HGDataColumn("Occured", GlobalStrings.Date)).EnableSorting("Time asc", "Time desc", "Time desc");
            HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.PreviewUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("Guid", "{0}"));
        }

        /// <summary>
        /// Gets the formatted date based on the users timezone and the configured date format.
        /// </summary>
        /// <param name="usersNow">The users now DateTime.</param>
        /// <param name="date">The date to format.</param>
        /// <param name="isAllDay">True if the event is an all day event.</param>
        /// <returns>The formatted date string.</returns>
        private static string GetFormattedDate(DateTime usersNow, DateTime date, bool isAllDay)
        {
            if (date.Date == usersNow.Date)
            {
                return isAllDay ? string.Format("{0}, {1}", GlobalStrings.Today, GlobalStrings.AllDay) : date.ToString("t");
            }
            else if ((date.Date < usersNow.Date && date.Date > usersNow.AddDays(-7)) || (date.Date > usersNow.Date && date.Date < usersNow.AddDays(7)))
            {
                return date.ToString("ddd") + ", " + (isAllDay ? GlobalStrings.AllDay : date.ToString("t"));
            }
            else
            {
                return date.ToString("d");
            }
        }

        /// <summary>
        /// Generates a row object given the specified popup alert.
        /// </summary>
        /// <param name="pai">The popup alert object.</param>
        /// <param name="usersNow">The users now DateTime.</param>
        /// <param name="isAllDay">Indicates whether to parse as all day event.</param>
        /// <returns>An array of objects to bind in the cells of that row.</returns>
        private ReminderItem GenerateRow(PopupAlertItem pai, DateTime usersNow, bool isAllDay = false)
        {
            totalReminders++;
            return new ReminderItem()
            {
                Guid = pai.Guid,
                Subject = pai.Subject,
                Text = pai.Text,
                Time = pai.TimeOccuredUTC,
                Snoozed = pai.SnoozeTimeUTC != DateTime.MinValue ? GetFormattedDate(usersNow, UserInformation.ConvertUtcToLocal(pai.SnoozeTimeUTC), isAllDay) : "",
                Occured = GetFormattedDate(usersNow, UserInformation.ConvertUtcToLocal(pai.TimeOccuredUTC), isAllDay),
            };
        }
         
        /// <summary>
        /// Generates the users grid and display it for the user
        /// </summary>
        private void GenerateGridUser()
        {
            tabUser.Visible = true;
            List<ReminderItem> list = new List<ReminderItem>();
            SetupGrid(HyperGridUser);
            HyperGridUser.PreviewPaneCallback = "ItemSelectedUser";
            DateTime usersNow = UserInformation.GetUsersLocalTime();
            PopupAlertItem last = null;
            List<PopupAlertItem> pAlertItem = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            List<CalendarData> calendarCache = new List<CalendarData>();
            foreach (var calData in UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar))
            {
                if (calData.IsDefault)
                {
                    calendarCache.Add(UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, ""));
                }
                else
                {
                    calendarCache.Add(UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, calData.UID));
                }
            }

            // Create the items
            foreach (PopupAlertItem pai in pAlertItem.OrderBy(p => p.Subject))
            {
                if (DateTime.UtcNow > pai.SnoozeTimeUTC)
                {
                    if (last != null)
                    {
                        if ((last.Subject ?? "").EqualsInvariant(pai.Subject ?? "") && last.TimeOccuredUTC == pai.TimeOccuredUTC)
                            continue;
                    }

                    var isAllDay = IsAllDayEvent(calendarCache, pai);
                    list.Add(GenerateRow(pai, usersNow, isAllDay));
                }

                last = pai;
            }

            last = null;
            tabUser.Count = list.Count;
            HyperGridUser.DataSource = list.AsQueryable().OrderBy(SortString);
            HyperGridUser.DataBind();
        }

        /// <summary>
        /// Checks the given calendar data to determine whether the event is an all day event.
        /// </summary>
        /// <param name="calendarCache">The calendar cache for the given user.</param>
        /// <param name="pai">The popup alert item.</param>
        /// <returns>True if the event is an all day event; otherwise false.</returns>
        private static bool IsAllDayEvent(List<CalendarData> calendarCache, PopupAlertItem pai)
        {
            bool isAllDay = false;

            try
            {
                NameValueCollection queryStringValues = HttpUtility.ParseQueryString(pai.relatedUrl);

                foreach (var calendar in calendarCache)
                {
                    if (calendar.FindEvent(queryStringValues[0]) != null)
                    {
                        var eventCompo = VCalendar.Parse(calendar.FindEvent(queryStringValues[0]).Data);
                        if (eventCompo.GetMainEvent().Duration.TotalHours == 24)
                        {
                            isAllDay = true;
                            Regex regex = new Regex(string.Format(GlobalStrings.EmailReminderBody, @"(?<When>[^,]+)?", @"(?<Where>[^,]+)?", @"(?<Description>[^,]+)?"), RegexOptions.Multiline);
                            var matches = regex.Match(pai.Text);
                            DateTime dt;
                            if (!matches.Groups["When"].Success || !DateTime.TryParse(matches.Groups["When"].Value, out dt))
                                break;

                            var when = dt.ToString("g");
                            var newWhen = dt.ToString("d") + ", " + GlobalStrings.AllDay;
                            pai.Text = pai.Text.Replace(when, newWhen);
                            break;
                        }
                    }
                }
            }
            catch { }

            return isAllDay;
        }

        /// <summary>
        /// Generates the domain grid.
        /// </summary>
        private void GenerateGridDomain()
        {
            tabDomain.Visible = true;
            List<ReminderItem> list = new List<ReminderItem>();
            SetupGrid(HyperGridDomain);
            HyperGridDomain.PreviewPaneCallback = "ItemSelectedDomain";
            DateTime usersNow = UserInformation.GetUsersLocalTime();

            // Create the items
            foreach (PopupAlertItem pai in RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain))
            {
                if (DateTime.UtcNow > pai.SnoozeTimeUTC)
                {
                    list.Add(GenerateRow(pai, usersNow));
                }
            }

            tabDomain.Count = list.Count;
            HyperGridDomain.DataSource = list.AsQueryable().OrderBy(SortString);
            HyperGridDomain.DataBind();
        }

        /// <summary>
        /// Generates the server admin grid.
        /// </summary>
        private void GenerateGridSystem()
        {
            tabSystem.Visible = true;
            List<ReminderItem> list = new List<ReminderItem>();
            SetupGrid(HyperGridSystem);
            HyperGridSystem.PreviewPaneCallback = "ItemSelectedSystem";
            DateTime usersNow = DateTime.Now;

            // Create the items
            foreach (PopupAlertItem pai in RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser))
            {
                if (DateTime.UtcNow > pai.SnoozeTimeUTC)
                {
                    list.Add(GenerateRow(pai, usersNow));
                }
            }

            tabSystem.Count = list.Count;
            HyperGridSystem.DataSource = list.AsQueryable().OrderBy(SortString);
            HyperGridSystem.DataBind();
        }

        /// <summary>
        /// Generates the snooze grid.
        /// </summary>
        private void GenerateGridSnooze()
        {
            tabSnooze.Visible = true;
            List<ReminderItem> list = new List<ReminderItem>();
            SetupGrid(HyperGridSnooze);
            HyperGridSnooze.PreviewPaneCallback = "ItemSelectedSnooze";
            DateTime usersNow = DateTime.Now;
            List<PopupAlertItem> alerts = null;
            if (Global.CurrentAdmin != null)
            {
                alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentAdmin);
            }
            else
            {
                alerts = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain).Concat(RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress)).ToList();
            }

            // We only want to display the snoozed alerts here.
            foreach (PopupAlertItem pai in alerts.Where(pai => DateTime.UtcNow < pai.SnoozeTimeUTC))
            {
                list.Add(GenerateRow(pai, usersNow));
            }

            tabSnooze.Count = list.Count;
            HyperGridSnooze.DataSource = list.AsQueryable().OrderBy(SortString);
            HyperGridSnooze.DataBind();
        }

        /// <summary>
        /// Generates the grid based on if the domain or account exists
        /// normal user will not see the domain grid
        /// domain admin will see both grids
        /// server admin will see the system grid
        /// </summary>
        private void GenerateGrids()
        {
            if (Global.CurrentAdmin != null)
            {
                GenerateGridSystem();
            }
            else if (Global.CurrentUser != Global.CurrentAdmin)
            {
                GenerateGridUser();

                if (Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                {
                    GenerateGridDomain();
                }
            }

            GenerateGridSnooze();
        }

        /// <summary>
        /// Sets the alert list for the current user and level.
        /// </summary>
        /// <param name="alerts">The alerts to set.</param>
        private void SetPopupAlerts(List<PopupAlertItem> alerts)
        {
            if (snoozeLevel)
            {
                throw new Exception("Unsupported");
            }

            if (systemLevel)
            {
                RemoteWrapper.SetSystemPopupAlerts(Global.CurrentUser, alerts);
            }
            else if (domainLevel)
            {
                RemoteWrapper.SetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain, alerts);
            }
            else
            {
                RemoteWrapper.SetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress, alerts);
            }
        }

        /// <summary>
        /// Gets the alert list for the current user and level.
        /// </summary>
        /// <returns>The user's alert list.</returns>
        private List<PopupAlertItem> GetPopupAlerts()
        {
            if (snoozeLevel)
            {
                throw new Exception("Unsupported");
            }

            if (systemLevel)
            {
                return RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
            }
            else if (domainLevel)
            {
                return RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.Domain);
            }
            else
            {
                return RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        #endregion

        /// <summary>
        /// The reminder item
        /// </summary>
        private class ReminderItem
        {
            public string Guid { get; set; }

            public string Subject { get; set; }

            public string Text { get; set; }

            public DateTime Time { get; set; }

            public string Snoozed { get; set; }

            public string Occured { get; set; }
        }
    }
}
