/*
 * Renders a read-only mobile view of one calendar event and offers page methods that check
 * permissions for the event and delete it. On each load, the query-string values guid, ownerId and
 * calID choose either the user's own calendar or a shared one. The event is then fetched and
 * parsed, and its fields are written as listview HTML into a literal, while the header label gets
 * the calendar's friendly name. An EventInfo describing the event is serialized to JSON in a
 * hidden field, so the client can send it back to DeleteEvent or ValidatePermissions. Reminder
 * labels are matched by index between ReminderTSList and RemindersList, and CheckAvailability
 * scans each attendee's default calendar for overlapping busy events to flag conflicts.
 */
using System;
using System.Text;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Sharing;
using System.Collections.Generic;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;
using System.Globalization;
using EvbeDex.Web;
using System.Web;
using System.Web.Services;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.Mobile.HelperClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;
using System.Web.Script.Serialization;

namespace RenbeRix.Mobile
{
    /// <summary>
    /// Page code-behind whose query-string parameters are read lazily and cached in private fields
    /// for the rest of the request.
    /// </summary>
    public class ViewEvent : MobilePage
    {
        #region Event Declaration
        /// <summary>
        /// Reminder offsets in ascending order, 23 entries from zero to 14 days; entry i pairs with
        /// entry i of RemindersList, so both must keep the same length and order or the wrong label
        /// is shown.
        /// </summary>
        private readonly TimeSpan[] ReminderTSList =
        {
            new TimeSpan(0),
            new TimeSpan(0, 5, 0),
            new TimeSpan(0, 10, 0),
            new TimeSpan(0, 15, 0),
            new TimeSpan(0, 30, 0),
            new TimeSpan(1, 0, 0),
            new TimeSpan(2, 0, 0),
            new TimeSpan(3, 0, 0),
            new TimeSpan(4, 0, 0),
            new TimeSpan(5, 0, 0),
            new TimeSpan(6, 0, 0),
            new TimeSpan(7, 0, 0),
            new TimeSpan(8, 0, 0),
            new TimeSpan(9, 0, 0),
            new TimeSpan(10, 0, 0),
            new TimeSpan(11, 0, 0),
            new TimeSpan(12, 0, 0),
            new TimeSpan(24, 0, 0),
            new TimeSpan(2, 0, 0, 0),
            new TimeSpan(3, 0, 0, 0),
            new TimeSpan(4, 0, 0, 0),
            new TimeSpan(7, 0, 0, 0),
            new TimeSpan(14, 0, 0, 0)
        };
        /// <summary>
        /// Caches for the query-string values; null means not yet read, and an empty string means
        /// the parameter was absent.
        /// </summary>
        private string _guid;
        private string _ownerId;
        private string _calID;

        protected Label lblHeaderTitle;
        /// <summary>
        /// Receives "SharedEvents,owner,calID" for a shared calendar or "MyEvents,calID" for the
        /// user's own, as set in SetupEvent.
        /// </summary>
        protected HiddenField NavHistory;
        /// <summary>
        /// Holds the serialized EventInfo that the client passes back to the page methods.
        /// </summary>
        protected HiddenField EventParameters;
        protected ScriptManager ScriptManager1;
        protected Literal ltrlEventView;
        #endregion Event Declaration

        #region Properties
        public string Guid
        {
            // A missing parameter is stored as an empty string, so later reads return it without
            // touching the query string again.
            get { return _guid ?? (_guid = Request.QueryString["guid"] ?? ""); }
        }

        public string OwnerID
        {
            get { return _ownerId ?? (_ownerId = Request.QueryString["ownerId"] ?? ""); }
        }
        
        public string CalID
        {
            get { return _calID ?? (_calID = Request.QueryString["calID"] ?? ""); }
        }

        #endregion Properties

        #region Input Events
        /// <summary>
        /// OnInit handler
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Page_Load is attached here before the base initialization runs, so it fires in the
            // normal Load phase.
            Load += Page_Load;
            base.OnInit(e);
        }

        /// <summary>
        /// Page Load handler
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The event view is rebuilt on every load, including postbacks.
            SetupEvent();
        }


        /// <summary>
        /// Static page method that delegates to the three-argument overload with the calendar share
        /// type.
        /// </summary>
        [WebMethod]
        public static GenericResult ValidatePermissions(string eventParameters, string action)
        {
            return ValidatePermissions(eventParameters, action, SharingItem.Calendar);
        }


        /// <summary>
        /// Static page method: deserializes the client's EventInfo, checks calendar access for the
        /// owner, removes the event, saves the owner's calendar and cancels the invitation. Every
        /// failure, including a denied access, ends in the catch below and returns Result false.
        /// </summary>
        [WebMethod]
        public static GenericResult DeleteEvent(string eventParameters)
        {
            var returnResult = new GenericResult();

            try
            {
                var serializer = new JavaScriptSerializer();
                var eventInfo = (EventInfo)serializer.Deserialize(eventParameters, typeof(EventInfo));
                if (!CanAccessShare(eventInfo.ResourceOwner.Split('@')[0], SharingItem.Calendar, true))
                    throw new UnauthorizedAccessException();
                // The owner's calendar is read in the current user's domain, not in the domain of
                // the ResourceOwner address.
                var data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, eventInfo.ResourceOwner.Split('@')[0], eventInfo.CalID);
                VCalendar vcal = null;

                // When no event has the guid, nothing is changed and the method still reports
                // success.
                var posApp = data.FindEvent(eventInfo.Guid);
                if (posApp != null)
                {
                    // The event data is parsed before it is removed from the list, so the
                    // invitation can still be cancelled after the calendar is saved.
                    RemoteWrapper.OnDeletedAppointments(Global.CurrentUser, eventInfo.ResourceOwner, new List<string> { eventInfo.Guid });
                    vcal = VCalendar.Parse(posApp.Data);
                    data.Events.Remove(posApp);
                    // The whole calendar is written back without the removed event, tagged with
                    // the "WebInterface-ViewEvent" source string.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, eventInfo.ResourceOwner.Split('@')[0], eventInfo.CalID, data, "WebInterface-ViewEvent");
                }

                // Cancellation runs only after the save succeeded; if the save throws, the catch
                // returns failure and no cancellation is sent.
                if (vcal != null)
                    UserControls.EventInvitation.CancelInvitation(vcal);


                returnResult.Result = true;
                return returnResult;
            }
            catch
            {
                returnResult.Result = false;
                // Message is the two localized strings joined by a comma.
                returnResult.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return returnResult;
            }
        }
        #endregion Input Events

        #region Methods
        /// <summary>
        /// Builds the header title and the event HTML. Any exception, even one from the header
        /// lookup, falls into the outer catch, which appends a "no items" entry to whatever HTML
        /// was already built.
        /// </summary>
        private void SetupEvent()
        {
            var eventBuilder = new StringBuilder();
            try
            {
                // Title starts with the localized word for appointment; a calendar name, if found,
                // is appended as " - name".
                var headerTitle = new StringBuilder(GlobalStrings.Appointment);

                // The finally block sets the label even when a settings lookup throws; that
                // exception still reaches the outer catch.
                try
                {
                    // Own calendar: an empty CalID or "default" selects the default personal
                    // calendar, and any other value selects the non-default one with that UID.
                    if (OwnerID.IsNullOrEmpty())
                    {
                        var mailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        var calSettings = mailSettings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.PersonalCalendar);

                        CalendarTaskViewSettings calSetting = null;

                        if (CalID.IsNullOrEmpty() || CalID.EqualsInvariant("default"))
                            calSetting = calSettings.FirstOrDefault(p => p.IsDefault);
                        else
                            calSetting = calSettings.FirstOrDefault(p => p.IsDefault == false && p.UID == CalID);

                        if (calSetting != null)
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(calSetting.FriendlyName));

                    }
                    else
                    {
                        // Shared calendar: takes the first calendar share connector whose owner
                        // username equals OwnerID exactly.
                        var contactGroupSetting = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.Calendar && p.OwnerUsername == OwnerID);
                        if (contactGroupSetting != null)
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(contactGroupSetting.FriendlyName));
                    }
                }
                finally
                {
                    lblHeaderTitle.Text = headerTitle.ToString();
                }

                // Opens the list that the event branch or the catch block closes.
                eventBuilder.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");

                var evtGuid = "";
                if (Guid.HasValue())
                    evtGuid = Guid;


                CalendarData data = null;
                // Guid is filled in only when the event is found, and ResourceOwner is set in the
                // branch below.
                EventInfo eventInfo = new EventInfo
                {
                    CalID = CalID
                };
            
                var serializer = new JavaScriptSerializer();
                if (OwnerID.HasValue())
                {
                    NavHistory.Value = "SharedEvents," + OwnerID + "," + CalID;
                    // The owner address is built from OwnerID and the current user's domain.
                    eventInfo.ResourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
                    // For shared calendars the calendar id is passed as an empty string, whatever
                    // CalID holds.
                    data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, OwnerID, "");
                }
                else
                {
                    NavHistory.Value = "MyEvents," + CalID;
                    eventInfo.ResourceOwner = Global.CurrentUser.EmailAddress;
                    // Own calendar is read by the local part of the user's address and the
                    // requested CalID.
                    data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, eventInfo.ResourceOwner.Split('@')[0], CalID);
                }

                // With no guid in the query string, the lookup uses an empty string.
                var posApp = data.FindEvent(evtGuid);
                if (posApp != null)
                {
                    eventInfo.Guid = evtGuid;

                    var vcal = VCalendar.Parse(posApp.Data);

                    // Only the first event whose UID equals the requested guid is rendered; the
                    // break at the end of the loop body stops after it.
                    foreach (CalendarEvent cEvent in vcal.EventList)
                    {
                        if (cEvent.UID != evtGuid)
                        {
                            continue;
                        }
                        
                        eventBuilder.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");

                        // Stays false here and is passed as the allDay argument of
                        // CheckAvailability, so that method's reset of an inverted range always
                        // applies.
                        bool usingMeetingResponder = false;

                        // A non-empty location is HTML-encoded after its label; otherwise only the
                        // label is shown, in italics.
                        var location = !cEvent.Location.IsNullOrEmpty()
                                     ? string.Format("{0}: {1}", GlobalStrings.EventInput_Location, HttpUtility.HtmlEncode(cEvent.Location))
                                     : string.Format("<i>{0}</i>", GlobalStrings.EventInput_Location);
                        // Description is converted to HTML here and inserted below without further
                        // encoding.
                        var description = HtmlConverter.PlainTextToHtml(cEvent.Description);
                        var busy = "";

                        // Transparency values other than Opaque and Transparent leave the busy
                        // label empty.
                        switch (cEvent.Transparent)
                        {
                            case Transparencies.Opaque:
                                busy = GlobalStrings.Busy;
                                break;
                            case Transparencies.Transparent:
                                busy = GlobalStrings.Free;
                                break;
                        }

                        
                        eventBuilder.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width-two ui-li-aside-size\"><b>{0}</b></p>", busy);
                        eventBuilder.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate-two\">{0}</h3>", HttpUtility.HtmlEncode(cEvent.Summary));

                        // Start and end are shifted by the user's time-zone bias for their own
                        // dates, so they can differ across a daylight-saving change.
                        var start = vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date));
                        var end = vcal.Adjust(cEvent.DateEnd, UserInformation.GetUserTimeZoneBias(cEvent.DateEnd.Date));
                        // All-day detection uses the shifted times.
                        var isAllDay = IsAllDayEvent(start, end);

                        if (isAllDay)
                        {
                            eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}</p>", GlobalStrings.AllDay);
                        }
                        // Start and end lines are hidden only for all-day events longer than 24
                        // hours: 3/1 00:00 to 3/2 00:00 is exactly 24 hours and still shows them,
                        // while 3/1 to 3/3 does not.
                        if (!(isAllDay && (end - start).TotalHours > 24))
                        {
                            eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.StartDate, start.ToString("M/d/yyyy h:mm tt"));
                            eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.EndDate, end.ToString("M/d/yyyy h:mm tt"));
                        }

                        string calendarDate = "";
                        // Timed event: the long date is followed, in en-US, by the recurrence
                        // rule's description or, in other cultures, by the long time.
                        if (!isAllDay)
                        {
                            calendarDate = vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)).ToLongDateString();
                            if (CultureInfo.CurrentUICulture.Name == "en-US")
                                calendarDate += "<br />" + cEvent.RRule.Describe(vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)));
                            else
                                calendarDate = calendarDate + "<br />" + vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)).ToLongTimeString();
                        }
                        else
                        {
                            // All-day event: the date uses a fixed pattern; the en-US branch adds
                            // nothing because isAllDay is true here, and other cultures get the
                            // date a second time after a break.
                            calendarDate = vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)).ToString("dddd, MMMM dd, yyyy");
                            if (CultureInfo.CurrentUICulture.Name == "en-US")
                            {
                                if (!isAllDay)
                                    calendarDate += "<br />" + cEvent.RRule.Describe(vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)));
                            }
                            else
                                calendarDate = calendarDate + "<br />" + vcal.Adjust(cEvent.DateStart, UserInformation.GetUserTimeZoneBias(cEvent.DateStart.Date)).ToString("dddd, MMMM dd, yyyy");

                            // All-day events end with the localized all-day label.
                            calendarDate += string.Format(" {0}", GlobalStrings.AllDay);
                        }

                        if (!calendarDate.IsNullOrEmpty())
                            eventBuilder.AppendFormat("<p class=\"ui-li-left-align\">{0}: {1}</p>", GlobalStrings.When, calendarDate);

                        // Location is already encoded or plain label text, so it is appended as
                        // is.
                        eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}</p>", location);

                        // Reminders
                        var reminders = RemindersList();
                        var reminder = "";
                        var emailNotify = "";
                        // Each alarm's relative trigger is negated, so a trigger 15 minutes before
                        // start becomes 15 minutes. The first offset in ReminderTSList at or above
                        // it picks the label, so 20 minutes shows the 30-minute label. An offset
                        // above 14 days matches nothing, and the last alarm that matches wins.
                        foreach (var alarmData in cEvent.AlarmList)
                        {
                            var tsReminder = alarmData.Trigger.Relative.Negate();
                            // Only EMAIL alarms with at least one attendee supply the notification
                            // address, and only their first attendee is used; a later such alarm
                            // overwrites an earlier one.
                            if (alarmData.Action == "EMAIL" && alarmData.AttendeeList.Count > 0)
                                emailNotify = alarmData.AttendeeList[0].AddressStripped;

                            for (var i = 0; i < ReminderTSList.Length; i++)
                            {
                                if (ReminderTSList[i] >= tsReminder)
                                {
                                    // The index is shared with ReminderTSList, which is why
                                    // RemindersList must keep the same order.
                                    reminder = reminders.ToArray()[i];
                                    break;
                                }
                            }
                        }
                        eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.Reminder, !reminder.IsNullOrEmpty() ? reminder : GlobalStrings.None);

                        if (!emailNotify.IsNullOrEmpty())
                            eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.EmailNotification, HttpUtility.HtmlEncode(emailNotify));

                        var attendees = "";
                        foreach (Attendee att in cEvent.AttendeeList)
                        {
                            var name = !string.IsNullOrEmpty(att.CommonName) ? "\"" + att.CommonName + "\" " : "";
                            var addr = att.AddressStripped;

                            // Compares case-insensitively; the current user's own entry is
                            // replaced by the organizer's address.
                            if (String.Compare(addr, Global.CurrentUser.EmailAddress, true, CultureInfo.InvariantCulture) == 0)
                            {
                                var eventOwner = cEvent.OrganizedBy.AddressStripped;
                                attendees += eventOwner + "; ";
                            }
                            else
                            {
                                attendees += name + ((name == "") ? addr : "<" + addr + ">") + "; ";
                            }
                        }

                        // The entire attendee string is HTML-encoded here, including the quotes
                        // and angle brackets added above.
                        eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.Attendees, (!string.IsNullOrEmpty(attendees)) ? HttpUtility.HtmlEncode(attendees) : " -");

                        // The attendee string, the start and end as current-culture strings
                        // (re-parsed there) and this event's UID, so that the event itself is not
                        // counted, are passed on for conflict detection.
                        if (CheckAvailability(attendees, start.ToString(), end.ToString(), usingMeetingResponder, cEvent.UID))
                        {
                            eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\" style=\"color: red;\">{0}</p>", GlobalStrings.Conflicts);
                        }

                        // Any class other than Public is shown as private.
                        eventBuilder.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.PrivateEvent, (cEvent.Class == ClassTypes.Public ? GlobalStrings.No : GlobalStrings.Yes));

                        eventBuilder.AppendFormat("</li>");

                        // Closes the list opened before the loop; the description and category
                        // sections are written after it as collapsible blocks.
                        eventBuilder.AppendFormat("</ul>");
                        eventBuilder.AppendFormat("<div id=\"description\" data-collapsed=\"false\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                        eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                        eventBuilder.AppendFormat("<div class=\"message\">{0}</div>", (!string.IsNullOrEmpty(description)) ? description : "<b>" + GlobalStrings.NA + "</b>");
                        eventBuilder.AppendFormat("</div>");

                        eventBuilder.AppendFormat("<div id=\"categories\" data-collapsed=\"false\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                        eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Categories);

                        // Categories are split on commas, and each part is encoded and shown as
                        // its own list item.
                        if (cEvent.Categories.Length == 0)
                        {
                            eventBuilder.AppendFormat("<p><b>{0}</b></p>", GlobalStrings.NA);
                        }
                        else
                        {
                            var cats = cEvent.Categories.Split(',');
                            eventBuilder.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");
                            foreach (string cat in cats)
                            {
                                eventBuilder.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"false\" class=\"ui-li-height\">");
                                eventBuilder.AppendFormat("<p class=\"ui-li-inline-header ui-li-text-truncate\">{0}</p>", HttpUtility.HtmlEncode(cat));
                                eventBuilder.AppendFormat("</li>");
                            }
                            eventBuilder.AppendFormat("</ul>");
                        }
                        eventBuilder.AppendFormat("</div>");
                        break;
                    }

                }

                // The EventInfo is serialized even when no event was found; in that case Guid is
                // left unset.
                var tParameters = serializer.Serialize(eventInfo);
                EventParameters.Value = tParameters;
            }
            catch
            {
                // Appends a fallback item and closes the list after any HTML built before the
                // exception.
                eventBuilder.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                eventBuilder.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                eventBuilder.AppendFormat("</li>");
                eventBuilder.AppendFormat("</ul>");
            }

            // The literal always receives the builder, whether the render succeeded or failed.
            ltrlEventView.Text = eventBuilder.ToString();
        }

        /// <summary>
        /// Determines if the event is an all day event by the dates
        /// </summary>
        /// <param name="start">The start date</param>
        /// <param name="end">The end date</param>
        private bool IsAllDayEvent(DateTime start, DateTime end)
        {
            // True only when the dates differ and both times are midnight: 3/1 00:00 to 3/2 00:00
            // is all-day, 3/1 00:00 to 3/1 00:00 is not (same date), and 3/1 09:00 to 3/2 00:00 is
            // not.
            var noTime = new TimeSpan(0, 0, 0);
            if (start.Date != end.Date && start.TimeOfDay == noTime && end.TimeOfDay == noTime)
                return true;

            return false;
        }

        /// <summary>
        /// Creates list of reminders to display
        /// </summary>
        private List<string> RemindersList()
        {
            // Localized format strings, each filled with its number through string.Format below.
            string hour = GlobalStrings.HourFormatString;
            string hours = GlobalStrings.HoursFormatString;
            string minute = GlobalStrings.MinuteFormatString;
            string minutes = GlobalStrings.MinutesFormatString;
            string days = GlobalStrings.DaysFormatString;
            string week = GlobalStrings.WeekFormatString;
            string weeks = GlobalStrings.WeeksFormatString;

            // Order and count (23) must match ReminderTSList; for example, index 17 is the
            // 24-hours label that pairs with the 24-hour offset.
            var reminderStrings = new[] {
                                        GlobalStrings.None,
                                        string.Format(minutes, 5),
                                        string.Format(minutes, 10),
                                        string.Format(minutes, 15),
                                        string.Format(minutes, 30),
                                        string.Format(hour, 1),
                                        string.Format(hours, 2),
                                        string.Format(hours, 3),
                                        string.Format(hours, 4),
                                        string.Format(hours, 5),
                                        string.Format(hours, 6),
                                        string.Format(hours, 7),
                                        string.Format(hours, 8),
                                        string.Format(hours, 9),
                                        string.Format(hours, 10),
                                        string.Format(hours, 11),
                                        string.Format(hours, 12),
                                        string.Format(hours, 24),
                                        string.Format(days, 2),
                                        string.Format(days, 3),
                                        string.Format(days, 4),
                                        string.Format(week, 1),
                                        string.Format(weeks, 2)};

            // Copies the array into a list for the caller.
            var listReminders = new List<string>();

            foreach (var r in reminderStrings)
            {
                listReminders.Add(r);
            }

            return listReminders;

        }

        /// <summary>
        /// Returns true when at least one attendee in the semicolon-separated names has a busy
        /// event overlapping start to end in their default calendar. Any attendee whose lookup
        /// throws is skipped, as if free.
        /// </summary>
        public static bool CheckAvailability(string names, string start, string end, bool allDay, string UID)
        {
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;

            // Unparseable dates set both bounds to DateTime.MinValue; an empty end makes the range
            // a single instant at start.
            try
            {
                startDate = DateTime.Parse(start);
                if (end == "")
                {
                    endDate = startDate;
                }
                else
                {
                    endDate = DateTime.Parse(end);
                }
            }
            catch
            {
                startDate = DateTime.MinValue;
                endDate = DateTime.MinValue;
            }
            // An inverted range is reset to MinValue unless allDay is true.
            if (startDate > endDate && !allDay)
            {
                startDate = DateTime.MinValue;
                endDate = DateTime.MinValue;
            }
            List<string> conflicts = new List<string>();

            // Empty entries from trailing separators are dropped; each token is checked as an
            // email as is, including any quoted name.
            string[] tnames = names.Trim().Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int f = 0; f < tnames.Length; f++)
            {
                string invitedUser = tnames[f];
                // Errors for one attendee are swallowed by the empty catch, and the loop continues
                // with the next.
                try
                {
                    if (EvbeDex.Common.Text.EmailParser.IsValidEmail(invitedUser))
                    {
                        string[] tokens = EvbeDex.Common.Text.EmailParser.GetEmailAddress(invitedUser).Split('@');
                        // Only attendees whose domain appears in the domain list with an exactly
                        // equal name are checked; other addresses are treated as free.
                        var myDomain = RenbeRix.HelperClasses.RemoteWrapper.ListDomains(Global.CurrentUser, tokens[1], true).Where(g => g.Name == tokens[1]).FirstOrDefault() as DomainData;

                        if (myDomain != null)
                        {
                            // Only the attendee's "default" calendar is examined.
                            CalendarData data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, tokens[1], tokens[0], "default");

                            if (data != null)
                            {
                                data.ParseAllEvents();
                                foreach (VCalendar vcal in data.ParsedEvents)
                                {
                                    // Once the attendee has a conflict, the remaining calendars
                                    // are not scanned.
                                    if (conflicts.Contains(invitedUser))
                                        break;

                                    foreach (CalendarEvent cEvent in vcal.EventList)
                                    {
                                        // Events marked transparent (free) never count as
                                        // conflicts.
                                        if (cEvent.Transparent != Transparencies.Transparent)
                                        {
                                            // The event counts unless the attendee is listed on it
                                            // with no participation status or with NEEDS-ACTION;
                                            // any other status, or not being listed at all, keeps
                                            // it counted. The match compares the full token
                                            // against the stripped address.
                                            bool setupException = true;
                                            foreach (Attendee att in cEvent.AttendeeList)
                                            {
                                                if (att.AddressStripped.EqualsInvariant(invitedUser))
                                                {
                                                    if (att.ParticipationStatus.HasValue() && att.ParticipationStatus.EqualsInvariant("NEEDS-ACTION") == false)
                                                    {
                                                        break;
                                                    }
                                                    setupException = false;
                                                    break;
                                                }
                                            }
                                            if (setupException)
                                            {
                                                // Re-read for each counted event; it gives the
                                                // current user's time-zone index used to expand
                                                // occurrences.
                                                int targetZone = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                                // Expands occurrences inside the range, skipping
                                                // MinValue placeholders.
                                                foreach (DateTime candidate in cEvent.DatesInRange(startDate, endDate, vcal, targetZone))
                                                {
                                                    if (candidate != DateTime.MinValue)
                                                    {
                                                        // A non-null result holds the occurrence's start and
                                                        // end, compared with the range below.
                                                        DateTime[] v = cEvent.Constrain(candidate, startDate);
                                                        if (v != null)
                                                        {
                                                            // An occurrence that starts at the same instant as
                                                            // the range or ends at the same instant counts as a
                                                            // conflict.
                                                            if (DateTime.Compare(startDate, v[0]) == 0 || DateTime.Compare(endDate, v[1]) == 0)
                                                            {
                                                                // Leaves the occurrence loop for the event being
                                                                // edited, so it is never counted against itself.
                                                                if (cEvent.UID == UID) //skip the one that's being edited
                                                                    break;

                                                                if (!conflicts.Any(p => p.EqualsInvariant(invitedUser)))
                                                                    conflicts.Add(invitedUser);
                                                            }

                                                            // Overlap tests with strict bounds: against a
                                                            // 10:00–11:00 range, an event from 10:30 to 12:00
                                                            // conflicts, while one from 11:00 to 12:00 matches
                                                            // no test and is not a conflict.
                                                            if ((v[0] < startDate && startDate < v[1])
                                                                || (v[0] < endDate && endDate <= v[1])
                                                                || (startDate < v[0] && v[0] < endDate)
                                                                || (startDate < v[1] && v[1] <= endDate))
                                                            {
                                                                if (cEvent.UID == UID) //skip the one that's being edited
                                                                    break;

                                                                // Each address is added once, compared
                                                                // case-insensitively.
                                                                if (!conflicts.Any(p => p.EqualsInvariant(invitedUser)))
                                                                    conflicts.Add(invitedUser);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // One conflicting attendee is enough for a true result.
            if (conflicts.Count > 0)
                return true;

            return false;
        }
        #endregion Methods
    }
}
