/*
 * Shows one task or event reminder named by the "view" query value and lets the user dismiss it,
 * snooze it by a chosen span, or go back. Page_Load reads the one-letter type prefix and the UID,
 * fetches the user's task list or the named calendar through RemoteWrapper, parses the matching
 * item's iCalendar data and fills the labels. Dismiss and snooze each fetch the same list again,
 * change its ActiveReminders entry for the UID, and write the whole list back. They then redirect
 * to the referrer captured on the first request, or to the calendar overview. Snooze depends on
 * the drop-down being filled in the same order as SnoozeTSList.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common.RSS;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Standards.Calendaring;
using RenbeRix.HelperClasses;
using ZallaLio.Config.Calendaring;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;

namespace RenbeRix.Main.Calendar
{
    public class frmReminder : CustomPage
    {
        #region Controls

        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected System.Web.UI.WebControls.Label EventSubjectLabel;
        /// <summary>
        /// For tasks this caption is switched to percent complete, and EventAttendeesLabel then
        /// holds the percentage instead of attendees.
        /// </summary>
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected System.Web.UI.WebControls.Label EventAttendeesLabel;
        /// <summary>
        /// For tasks this caption is switched to status, and EventWhenLabel then holds the
        /// localized status name.
        /// </summary>
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
        protected System.Web.UI.WebControls.Label EventWhenLabel;
        /// <summary>
        /// For tasks the page resource of this caption becomes "Due", and EventWhereLabel then
        /// holds the due date instead of a location.
        /// </summary>
        protected EvbeDex.Web.Controls.GlobalizedLabel Where;
        protected System.Web.UI.WebControls.Label EventWhereLabel;
        protected System.Web.UI.WebControls.Label DescriptionLabel;
        protected System.Web.UI.HtmlControls.HtmlTable ListMessagesTable;
        protected RenbeRix.UserControls.SkinTextImageButton BackImageButton;
        protected RenbeRix.UserControls.SkinTextImageButton DismissImageButton;
        protected RenbeRix.UserControls.SkinTextImageButton SnoozeButton;
        protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
        /// <summary>
        /// Filled only on the first request; its SelectedIndex is used directly as an index into
        /// SnoozeTSList when snoozing.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList SnoozeDropDown;
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;

        #endregion

        /// <summary>
        /// Must stay in the same order and length as the labels added in Page_Load, because
        /// SnoozeDropDown.SelectedIndex indexes this array. For example, index 2 snoozes one hour.
        /// </summary>
        private TimeSpan[] SnoozeTSList = new TimeSpan[] {  new TimeSpan(0, 15, 0),
                                  new TimeSpan(0, 30, 0),
                                  new TimeSpan(1, 0, 0),
                                  new TimeSpan(2, 0, 0),
                                  new TimeSpan(3, 0, 0),
                                  new TimeSpan(4, 0, 0),
                                  new TimeSpan(5, 0, 0),
                                  new TimeSpan(6, 0, 0),
                                  new TimeSpan(12, 0, 0) };
        public frmReminder()
        {
            // Set at construction, so it is in place before OnInit and Page_Load run.
            SkinPart = "Standard";
        }

        /// <summary>
        /// Kept in view state so the referrer from the first request survives postbacks, where
        /// UrlReferrer would point at this page.
        /// </summary>
        protected string Referer
        {
            get
            {
                // Gives an empty string when nothing was stored, for example when the first
                // request had no referrer, and the redirects then fall back to the overview page.
                object o = ViewState["___Ref"];
                if (o != null)
                    return (string)o;

                return "";
            }
            set { ViewState["___Ref"] = value; }
        }

        /// <summary>
        /// Used by dismiss and snooze. An absent or empty "cal" gives "default".
        /// </summary>
        protected string CalendarName
        {
            get
            {
                if (Request.QueryString["cal"] != null && Request.QueryString["cal"] != "")
                    return Request.QueryString["cal"];

                return "default";
            }
        }

        protected string PageString2(string ID)
        {
            // Prepends a fixed prefix to the ID, so for example ID "Where" reads the resource
            // "Main.Calendar.frmEvent_Where".
            return ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_" + ID);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The referrer and the drop-down items are set only on the first request, so postbacks
            // from the buttons do not overwrite the stored referrer or add the labels a second
            // time.
            if (!IsPostBack)
            {
                if (Request.UrlReferrer != null)
                    Referer = Request.UrlReferrer.AbsoluteUri;
                // Singular and plural formats come from global resources and take the count as
                // their argument, for example MinutesFormat with 15 for the first entry and
                // HourFormat with 1 for the third.
                string HourFormat = GlobalString("@HourFormatString");
                string HoursFormat = GlobalString("@HoursFormatString");
                string MinuteFormat = GlobalString("@MinuteFormatString");
                string MinutesFormat = GlobalString("@MinutesFormatString");
                // Nine labels that line up by position with the nine spans in SnoozeTSList.
                string[] TimeStrings = new string[] { string.Format(MinutesFormat, 15),
                                     string.Format(MinutesFormat, 30),
                                     string.Format(HourFormat, 1),
                                     string.Format(HoursFormat, 2),
                                     string.Format(HoursFormat, 3),
                                     string.Format(HoursFormat, 4),
                                     string.Format(HoursFormat, 5),
                                     string.Format(HoursFormat, 6),
                                     string.Format(HoursFormat, 12) };
                foreach (string Time in TimeStrings)
                    SnoozeDropDown.Items.Add(Time);
            }

            // The "view" value is a type prefix, 'T' for a task or 'E' for an event, followed by
            // the item UID. Other prefixes show nothing.
            if (Request.QueryString["view"] != null && Request.QueryString["view"] != "")
            {
                string uid = Request.QueryString["view"];
                // The empty value was excluded above, so uid[0] exists; the prefix is stripped
                // before the UID is compared.
                if (uid[0] == 'T')
                {
                    uid = uid.Substring(1);
                    // Tasks are always read from the "" list, whatever "cal" says.
                    TaskData td = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                    // Scans every task for the UID; if none matches, the labels stay empty and no
                    // failure message is set.
                    foreach (TaskEventData ced in td.Events)
                    {
                        if (ced.UID == uid)
                        {
                            // Only the first to-do in the item's parsed data is displayed.
                            VCalendar jcal = VCalendar.Parse(ced.Data);
                            Todo tempEvent = jcal.TodoList[0];
                            if (tempEvent == null)
                            {
                                // The failure message is set and the rest of Page_Load is skipped.
                                ResultFailure = PageString("CouldNotFindReminder");
                                return;
                            }
                            EventSubjectLabel.Text = HttpUtility.HtmlEncode(tempEvent.Summary);
                            Globalizedlabel9.ResourceIDGlobal = "Main.frmTasks_PerComplete";
                            Globalizedlabel10.ResourceIDGlobal = "Main.frmTasks_Status";
                            Where.ResourceIDPage = "Due";

                            EventAttendeesLabel.Text = tempEvent.PercentComplete.ToString();
                            // The resource key is built from the status name, "Main.frmTasks_"
                            // followed by the enum value's name.
                            EventWhenLabel.Text = GlobalString("Main.frmTasks_" + tempEvent.Status.ToString());
                            // The task's due time is shifted by the user's time-zone bias before
                            // display; for tasks this label shows the due date.
                            EventWhereLabel.Text = String.Format("{0:MM/dd/yy} {0:t}", jcal.Adjust(tempEvent.Due, UserInformation.GetUserTimeZoneBias(DateTime.UtcNow)));
                            // Encoding runs before CRLF is replaced, so the inserted <br> tags are
                            // the only markup that comes from the description.
                            DescriptionLabel.Text = HttpUtility.HtmlEncode(tempEvent.Description).Replace("\r\n", "<br>");
                        }
                    }
                }
                else if (uid[0] == 'E')
                {
                    uid = uid.Substring(1);
                    // Events are looked up in CalendarName here, as dismiss and snooze do.
                    CalendarData cd = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName);
                    // Same scan as for tasks; an unmatched UID leaves the labels empty without a
                    // failure message.
                    foreach (CalendarEventData ced in cd.Events)
                    {
                        if (ced.UID == uid)
                        {
                            VCalendar jcal = VCalendar.Parse(ced.Data);
                            Event tempEvent = jcal.EventList[0];
                            if (tempEvent == null)
                            {
                                ResultFailure = PageString("CouldNotFindReminder");
                                return;
                            }
                            EventSubjectLabel.Text = HttpUtility.HtmlEncode(tempEvent.Summary);
                            string attendeeList = "";

                            // Each attendee becomes one line: with a common name the line reads
                            // the quoted name then the address in angle brackets, otherwise it is
                            // the bare address.
                            foreach (Attendee attendee in tempEvent.AttendeeList)
                            {
                                string emailAddress = attendee.Address;
                                // Strips a "mailto:" scheme in any letter case before display.
                                if (emailAddress.ToUpper().StartsWith("MAILTO:"))
                                    emailAddress = emailAddress.Substring(7);

                                if (attendee.CommonName != null && attendee.CommonName != "")
                                    attendeeList += "\"" + attendee.CommonName + "\" <" + emailAddress + ">\r\n";
                                else
                                    attendeeList += emailAddress + "\r\n";
                            }
                            if (attendeeList != "")
                            {
                                // The whole list is encoded first, so the quotes and angle
                                // brackets show as text, and then each CRLF becomes a line break.
                                EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendeeList).Replace("\r\n", "<br>");
                            }
                            else
                            {
                                // With no attendees, the current user's own address is shown.
                                EventAttendeesLabel.Text = Global.CurrentUser.EmailAddress;
                            }

                            // The start time is shifted by the user's time-zone bias and then
                            // handed to the recurrence rule, whose description of when the event
                            // occurs is what is displayed.
                            EventWhenLabel.Text = tempEvent.RRule.Describe(jcal.Adjust(tempEvent.DateStart, UserInformation.GetUserTimeZoneBias(DateTime.UtcNow)));
                            EventWhereLabel.Text = HttpUtility.HtmlEncode(tempEvent.Location);
                            DescriptionLabel.Text = HttpUtility.HtmlEncode(tempEvent.Description).Replace("\r\n", "<br>");
                        }
                    }
                }
            }
            else
            {
                // A missing or empty "view" value goes straight to the not-found message.
                ResultFailure = PageString("CouldNotFindReminder");
            }

        }

        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached before base.OnInit, so the Load handler and the button clicks
            // are wired before the page raises those events.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            DismissImageButton.Click += new EventHandler(DismissImageButton_Click);
            BackImageButton.Click += new EventHandler(BackImageButton_Click);
            SnoozeButton.Click += new EventHandler(SnoozeButton_Click);
            Title = "[$TITLE]";
            Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Removes the item from the active reminders, saves the whole list back, then returns to
        /// the referrer or the calendar overview.
        /// </summary>
        void DismissImageButton_Click(object sender, EventArgs e)
        {
            // Without a "view" value nothing is changed and no redirect happens.
            if (Request.QueryString["view"] != null && Request.QueryString["view"] != "")
            {
                string uid = Request.QueryString["view"];
                if (uid[0] == 'T')
                {
                    uid = uid.Substring(1);
                    TaskData td = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                    // The list is read fresh, changed in memory and saved whole, so the save
                    // writes back every other reminder as it was read here.
                    td.ActiveReminders.Remove(uid);

                    // Tasks are saved under the same "" list name they were read from, whatever
                    // "cal" holds.
                    RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", td);
                }
                else if (uid[0] == 'E')
                {
                    uid = uid.Substring(1);
                    CalendarData cd = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName);
                    cd.ActiveReminders.Remove(uid);

                    // Saved to CalendarName, so "cal" has to name the calendar the event was read
                    // from.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName, cd);
                }

                // Once the change is saved, the user is sent back to the page that opened the
                // reminder, or to the overview when no referrer was captured.
                if (!string.IsNullOrEmpty(Referer))
                    Response.Redirect(Referer);
                else
                    Response.Redirect(WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx");
            }
        }
        void BackImageButton_Click(object sender, EventArgs e)
        {
            // Back changes no data and only redirects, using the same fallback as dismiss and
            // snooze.
            if (!string.IsNullOrEmpty(Referer))
                Response.Redirect(Referer);
            else
                Response.Redirect(WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx");
        }
        /// <summary>
        /// Pushes the stored reminder time forward by the chosen span and saves; the UID must
        /// already be an active reminder for the cast to succeed.
        /// </summary>
        void SnoozeButton_Click(object sender, EventArgs e)
        {
            if (Request.QueryString["view"] != null && Request.QueryString["view"] != "")
            {
                string uid = Request.QueryString["view"];
                if (uid[0] == 'T')
                {
                    uid = uid.Substring(1);
                    TaskData td = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");

                    // Snoozing adds the span to the stored reminder time, not to the current time;
                    // for example, a reminder set for 09:00 and snoozed with index 1 becomes
                    // 09:30, even when the button is clicked at 10:00.
                    DateTime reminderDate = (DateTime)td.ActiveReminders[uid];
                    td.ActiveReminders[uid] = reminderDate.Add(SnoozeTSList[SnoozeDropDown.SelectedIndex]);

                    RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", td);
                }
                else if (uid[0] == 'E')
                {
                    uid = uid.Substring(1);
                    // Events are read from CalendarName, the same calendar Page_Load displayed
                    // them from.
                    CalendarData cd = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName);

                    DateTime reminderDate = (DateTime)cd.ActiveReminders[uid];
                    cd.ActiveReminders[uid] = reminderDate.Add(SnoozeTSList[SnoozeDropDown.SelectedIndex]);

                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName, cd);
                }

                // Same redirect as dismiss, run after the updated list has been saved.
                if (!string.IsNullOrEmpty(Referer))
                    Response.Redirect(Referer);
                else
                    Response.Redirect(WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx");
            }
        }
    }
}
