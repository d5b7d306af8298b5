/*
 * Serves a mobile page for creating and editing one calendar appointment, plus page methods that
 * the page's script calls. On load, SetupEvent reads the guid, ownerId, calID and shared query
 * values through lazily cached properties. It then either loads the stored event from the owner's
 * calendar or uses defaults, and writes the whole form as one HTML string into a literal, with the
 * serialized EventInfo in a hidden field. SaveEvent takes that JSON back together with the form
 * values, and rebuilds or creates the iCalendar event. When attendees are named it checks their
 * calendars for clashes, then stores the owner's calendar and mails a REQUEST invitation. The
 * reminder choice travels as a position that must mean the same thing in RemindersList and in both
 * time-span tables, so those three lists have to keep one order.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Text;
using System.Globalization;
using System.Web;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Web.Services;

using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Common.TimeZone;
using EvbeDex.Common.MIME;

using ZallaLio;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Messages;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Mobile
{
    /// <summary />
    public class Appointment : HelperClasses.MobilePage
    {
        #region Private Members

        /// <summary>
        /// Backing fields for the query-string properties below. A null reference, or a nullable
        /// bool with no value, means the key has not been read yet, so each query value is read
        /// from the request at most once per page instance and then reused.
        /// </summary>
        private string _action;
        /// <summary>
        /// Nullable so that a false already parsed from the query string can be told apart from a
        /// value not yet read; the Edit getter tests HasValue, not the bool itself.
        /// </summary>
        private bool? _edit;
        private string _guid;
        private string _ownerId;
        private string _calID;
        /// <summary>
        /// Same lazy scheme as _edit. Shared matters only when SetupEvent builds the form for a new
        /// event, where it must be combined with a non-empty OwnerId.
        /// </summary>
        private bool? _shared;

        #endregion

        #region Controls

        /// <summary>
        /// Controls bound from the page markup by ID. lblHeaderTitle receives the New or Edit title
        /// with the calendar name, and ltrlEvent receives the complete generated form markup in one
        /// assignment at the end of SetupEvent.
        /// </summary>
        protected Label lblHeaderTitle;
        /// <summary>
        /// Receives a comma-joined navigation token. Its shape depends on the case:
        /// "ownerId,guid,calID" for editing on a shared calendar, "guid,calID" for editing on one's
        /// own, and "SharedEvents,ownerId,calID" or "MyEvents,calID" for a new event.
        /// </summary>
        protected HiddenField NavHistory;
        /// <summary>
        /// Holds the JSON text of an EventInfo (ResourceOwner, IsShared and, when editing, Guid).
        /// This is the same shape that SaveEvent and ValidatePermissions deserialize from their
        /// eventParameters argument.
        /// </summary>
        protected HiddenField EventParameters;
        protected HiddenField NewCategoryItem;
        protected HiddenField EventRecurrenceInfo;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected Literal ltrlEvent;

        #endregion

        #region Assembly Accessor
        /// <summary />
        public string Guid
        {
            // Reads the guid query value on first access and caches it. A missing key becomes the
            // empty string rather than null, which is why callers test it with HasValue instead of
            // comparing with null.
            get
            {
                if (_guid == null)
                {
                    // Query string values are automatically un-escaped by ASP.NET - http://msdn.microsoft.com/en-us/library/zttxte6w.aspx
                    _guid = Request.QueryString["guid"] ?? "";
                }
                return _guid;
            }
        }

        /// <summary />
        public bool Edit
        {
            // Parsed once with QueryBool and cached. When the edit key is missing, the default of
            // false is used.
            get
            {
                if (!_edit.HasValue)
                    _edit = Request.QueryBool("edit", false);
                // After the first access _edit always holds a value, so reading Value here cannot
                // throw.
                return _edit.Value;
            }
        }

        /// <summary />
        public bool Shared
        {
            // Lazily parsed like Edit, defaulting to false. In SetupEvent it decides only the
            // new-event path: a shared calendar is chosen when this is true and OwnerId is also
            // non-empty.
            get
            {
                if (!_shared.HasValue)
                    _shared = Request.QueryBool("shared", false);
                return _shared.Value;
            }
        }

        /// <summary />
        public string OwnerId
        {
            // Empty means the signed-in user's own calendar. A value is a user name without a
            // domain, which SetupEvent joins with the current user's domain to form the owner
            // address, and compares with the share connectors' OwnerUsername when building the
            // title.
            get
            {
                if (_ownerId == null)
                {
                    // Query string values are automatically un-escaped by ASP.NET - http://msdn.microsoft.com/en-us/library/zttxte6w.aspx
                    _ownerId = Request.QueryString["ownerId"] ?? "";
                }
                return _ownerId;
            }
        }

        /// <summary />
        public string CalID
        {
            // Cached calendar id from the query string, empty when absent. An empty value or
            // "default" selects the personal calendar flagged IsDefault for the header title. The
            // raw value is also passed straight to GetCalendarEvents when an existing event is
            // loaded.
            get
            {
                if (_calID == null)
                {
                    // Query string values are automatically un-escaped by ASP.NET - http://msdn.microsoft.com/en-us/library/zttxte6w.aspx
                    _calID = Request.QueryString["calID"] ?? "";
                }
                return _calID;
            }
        }
        /// <summary />
        public string Action
        {
            // Returns the action query value, cached after the first read and empty when the key
            // is absent.
            get
            {
                if (_action == null)
                {
                    // Query string values are automatically un-escaped by ASP.NET - http://msdn.microsoft.com/en-us/library/zttxte6w.aspx
                    _action = Request.QueryString["action"] ?? "";
                }
                return _action;
            }
        }
        #endregion

        #region Events

        /// <summary />
        protected override void OnInit(EventArgs e)
        {
            // Attaches Page_Load before the base OnInit runs, so the handler is already registered
            // when the Load stage of the page life cycle raises the event.
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary />
        protected void Page_Load(object sender, EventArgs e)
        {
            // No IsPostBack test is made, so the form markup is rebuilt from the stored event or
            // the defaults on every load of the page.
            SetupEvent();
        }
        #endregion

        #region WebMethods

        /// <summary />
        [WebMethod]
        public static GenericResult ValidatePermissions(string eventParameters, string action)
        {
            // Forwards the JSON parameters and the action name unchanged to the base page's
            // permission check, fixing the share kind to calendars. The GenericResult it returns
            // is passed back to the caller as is.
            return RenbeRix.Mobile.HelperClasses.MobilePage.ValidatePermissions(eventParameters, action, SharingItem.Calendar);
        }

        /// <summary />
        [WebMethod]
        public static GenericResult AddCategory(string newCategoryEntry)
        {
            // Builds the complete category list to store: the comma-separated pieces of the new
            // entry come first, followed by the user's current categories, and the combined array
            // then replaces the stored list in one write. For a new entry "Red" and existing
            // categories Blue and Green, the stored list becomes Red, Blue, Green.
            GenericResult op = new GenericResult();
            try
            {
                // Categories are always read and written for the signed-in user's own address,
                // regardless of which calendar the page is showing.
                string[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // Tracks which of the existing categories have already been appended, so each
                // stored category is copied into the new list once even if the stored array
                // repeats it.
                HashSet<string> categoriesToSet = new HashSet<string>();
                var categories = new List<string>();
                if (newCategoryEntry.Split(new char[] { ',' }).Length > 0)
                {
                    // Each comma-separated piece is kept exactly as typed. Surrounding spaces are
                    // not trimmed, and a doubled comma produces an empty piece.
                    foreach (string value in newCategoryEntry.Split(new char[] { ',' }))
                    {
                        categories.Add(value);
                    }
                }
                else
                {
                    categories.Add(newCategoryEntry);
                }

                // Appends the user's existing categories after the new pieces, in their stored
                // order.
                foreach (string allowedCategory in usersCategories)
                {
                    if (!categoriesToSet.Contains(allowedCategory))
                    {
                        categoriesToSet.Add(allowedCategory);
                        categories.Add(allowedCategory);
                    }
                }

                // Overwrites the stored category list with the combined array. An exception from
                // either the read or this write lands in the catch below and reports failure
                // without a partial result.
                RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, categories.ToArray());
                op.Result = true;
                return op;
            }
            catch
            {
                // The message joins the localized error word and the failure text with a comma, in
                // the same "{0},{1}" shape used by most failure paths of this page, so the caller
                // always receives one string.
                op.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                op.Result = false;
                return op;
            }
        }

        /// <summary />
        [WebMethod]
        public static GenericResult SaveEvent(string eventParameters, string summary, string attendees, string location, bool doNotification, string notifyEmail, string availability, int reminder, string categories, bool isAllDay, string startDate, string endDate, string description, string recurrenceInfo, string endrecurrenceInfo, string calId, string isPrivate)
        {
            // Validates access to the target calendar, loads the existing event or starts a new
            // one, and copies every form field onto it. It then stores the owner's calendar. When
            // attendees are given it first refuses the save if any local invitee is busy, and
            // after storing it mails a REQUEST invitation. Every failure is reported through
            // Result false and a message; no exception leaves the method.
            GenericResult op = new GenericResult();
            try
            {
                // JavaScriptSerializer maps the JSON taken from the EventParameters hidden field
                // back onto EventInfo. With an empty eventParameters, the freshly constructed
                // EventInfo is used as it is.
                var jss = new JavaScriptSerializer();
                var info = new EventInfo();
                if (!String.IsNullOrEmpty(eventParameters))
                    info = (EventInfo)jss.Deserialize(eventParameters, typeof(EventInfo));

                // Only the part of ResourceOwner before the first '@' is passed to the share
                // check, so an owner given as a full address and one given as a bare user name are
                // checked the same way. A refusal throws, and the outermost catch turns that into
                // the generic failure result.
                if (!CanAccessShare(info.ResourceOwner.Split('@')[0], SharingItem.Calendar, true))
                    throw new UnauthorizedAccessException();

                // Confirm Edit
                bool isEdit = info.Guid.HasValue();

                // Get Calendar information and parsed events
                CalendarData calendarData;

                // Parse new calendar event
                VCalendar parsedEvents = new VCalendar();
                // Starting objects for a new event. On the edit path, parsedEvents is replaced by
                // the stored calendar text and calendarEvent by the matching event inside it, so
                // the changes below land on the stored data.
                CalendarEvent  calendarEvent = new CalendarEvent();
                // This alarm is filled in and attached only when a reminder index other than zero
                // is passed.
                Alarm alarm = new Alarm();

                // Stays null for new events and for edits whose UID is not found in the calendar.
                // That null sends the store step below down the branch that creates a fresh
                // record.
                CalendarEventData existingEvent = null;
                // Recipient list for the invitation mail. It is replaced by the parsed attendee
                // addresses whenever attendees are given, and the mail is sent only in that case.
                string[] invitedUsers = new string[] { "" };

                if (isEdit)
                {
                    string eventUID = info.Guid;
                    // Loads the owner's whole calendar, selected by user name and calId. The
                    // edited event is later written back as part of this same object, so the load
                    // must come before any changes.
                    calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, info.ResourceOwner.Split(new char[] { '@' })[0], calId);

                    // Looks the stored record up by UID. A null result leaves the fresh
                    // CalendarEvent and the empty VCalendar in place.
                    CalendarEventData calEvent = calendarData.FindEvent(eventUID);
                    if (calEvent != null)
                    {
                        existingEvent = calEvent;
                        // The record's Data holds iCalendar text. Parsing it gives the VCalendar
                        // that is serialized back into Data once the changes have been applied.
                        parsedEvents = VCalendar.Parse(calEvent.Data);
                        foreach (CalendarEvent buf in parsedEvents.EventList)
                        {
                            if (calEvent.UID == eventUID)
                            {
                                // calendarEvent now refers to the object held inside
                                // parsedEvents.EventList, so the field changes below alter the
                                // parsed calendar directly. This is why only new events are
                                // appended to the list later.
                                calendarEvent = buf;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // A new event still needs the calendar loaded, because its record is
                        // appended to calendarData.Events and the whole calendar is then written
                        // back.
                        calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, info.ResourceOwner.Split(new char[] { '@' })[0], calId);
                    }
                    catch
                    {
                        // A failed load ends the call here, before any form field is parsed, so
                        // nothing is stored.
                        op.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                        op.Result = false;
                        return op;
                    }
                }

                // Inner guard for building and storing the event. A bad boolean in isPrivate, an
                // unknown enum name, an out-of-range index or an unparsable date all throw into
                // the catch at its end, which returns the generic failure.
                try
                {
                    // PUBLISH is the default method for a plain calendar entry. It is switched to
                    // REQUEST further down as soon as attendees are present.
                    parsedEvents.Method = MethodTypes.PUBLISH;

                    // Update Class
                    calendarEvent.Class = bool.Parse(isPrivate) ? ClassTypes.Private : ClassTypes.Public;
                    // DTSTAMP and LAST-MODIFIED both receive the current UTC time on every save,
                    // new or edited.
                    calendarEvent.TimeStamp = new DateTimeZone(DateTime.UtcNow, "UTC");
                    calendarEvent.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
                    calendarEvent.Summary = summary; //subject
                    calendarEvent.Location = location; //location

                    // Update Description
                    string description2 = "";
                    // The client writes line breaks as the marker backslash-l-b; these markers are
                    // turned into CRLF before the text is stored.
                    description2 = description.Replace("\\lb", "\r\n");
                    description2 = description2.Replace("\\\\lb", "\r\n");
                    // Normalizes every line break to CRLF. Existing CRLF pairs first collapse to
                    // LF, and every LF then becomes CRLF, so "a\r\nb\nc" ends as "a\r\nb\r\nc"
                    // with no doubled carriage returns.
                    description2 = description2.Replace("\r\n", "\n").Replace("\n", "\r\n");
                    calendarEvent.Description = description2;
                    // Priority 5 is written for every saved event, which iCalendar treats as the
                    // middle, normal priority.
                    calendarEvent.Priority = 5;

                    // Status
                    EvbeDex.Standards.Calendaring.Transparencies buffAvailability = (Transparencies)Enum.Parse(typeof(Transparencies), availability);
                    // availability must be a Transparencies member name such as Opaque or
                    // Transparent; any other text makes Enum.Parse throw, and the save fails. Only
                    // these two values change the event's transparency.
                    switch (buffAvailability)
                    {
                        case Transparencies.Opaque:
                            calendarEvent.Transparent = Transparencies.Opaque;
                            break;
                        case Transparencies.Transparent:
                            calendarEvent.Transparent = Transparencies.Transparent;
                            break;
                    }

                    // Generate a new guid and sequencenum for new events
                    if (!isEdit)
                    {
                        // New events get a fresh UID, written by the "n" format as 32 hex digits
                        // without hyphens, and SEQUENCE starts at 0.
                        calendarEvent.UID = System.Guid.NewGuid().ToString("n");
                        calendarEvent.Sequence = 0;
                    }
                    else
                    {
                        // Edits raise SEQUENCE by one, for example 2 becomes 3. In iCalendar this
                        // marks the stored copy as a newer revision of the same UID.
                        calendarEvent.Sequence = calendarEvent.Sequence + 1;
                    }

                    // Update Categories
                    if (!categories.IsNullOrEmpty() && !info.IsShared)
                    {
                        // Categories are written only for the user's own calendars. On a shared
                        // calendar, and when no categories are sent, the event keeps whatever
                        // categories it already had.
                        calendarEvent.Categories = categories;
                    }


                    // All-day path: only the date parts of the entered values are used, and no
                    // time-zone bias is applied.
                    if (isAllDay)
                    {
                        DateTime startOfDay = DateTime.MinValue;
                        DateTime endOfDay = DateTime.MinValue;

                        try
                        {
                            // DateTime.Parse uses the server's current culture. An empty end date
                            // makes the event end on its start day.
                            startOfDay = DateTime.Parse(startDate);

                            if (endDate.IsNullOrEmpty())
                                endOfDay = startOfDay;
                            else
                                endOfDay = DateTime.Parse(endDate);
                        }
                        catch
                        {
                            // Any parse failure resets both values to MinValue, which the check
                            // below turns into a failure result.
                            startOfDay = DateTime.MinValue;
                            endOfDay = DateTime.MinValue;
                        }

                        if (startOfDay > endOfDay && !isAllDay)
                        {
                            startOfDay = DateTime.MinValue;
                            endOfDay = DateTime.MinValue;
                        }

                        // MinValue marks a missing or unparsable date. The call returns failure
                        // here, before anything has been stored.
                        if (startOfDay == DateTime.MinValue || endOfDay == DateTime.MinValue)
                        {
                            op.Message = GlobalStrings.FailedToCompleteOperation;
                            op.Result = false;
                            return op;
                        }

                        // Set dates
                        calendarEvent.DateStart = new DateTimeZone(startOfDay.Date, "LOCAL");
                        // All-day events store date-only values in floating LOCAL time, and DTEND
                        // is the day after the last day. A one-day event on day D therefore runs
                        // from D to D+1, and a D-to-D+2 entry runs from D to D+3.
                        calendarEvent.DateEnd = new DateTimeZone(endOfDay.Date.AddDays(1), "LOCAL");
                    }
                    else
                    {
                        DateTime dateStart = DateTime.MinValue;
                        DateTime dateEnd = DateTime.MinValue;

                        // Try to parse the start date and end date
                        try
                        {
                            // Same parse rules as the all-day path: server culture, and an empty
                            // end date means the end equals the start.
                            dateStart = DateTime.Parse(startDate);

                            if (endDate.IsNullOrEmpty())
                                dateEnd = dateStart;
                            else
                                dateEnd = DateTime.Parse(endDate);
                        }
                        catch
                        {
                            dateStart = DateTime.MinValue;
                            dateEnd = DateTime.MinValue;
                        }
                        // Comparison for setting datetime parse values to min value
                        if (dateStart > dateEnd && !isAllDay)
                        {
                            dateStart = DateTime.MinValue;
                            dateEnd = DateTime.MinValue;
                        }
                        // Respond with error message if date values are min value
                        if (dateStart == DateTime.MinValue || dateEnd == DateTime.MinValue)
                        {
                            op.Message = GlobalStrings.FailedToCompleteOperation;
                            op.Result = false;
                            return op;
                        }
                        // Convert the times from user's time zone to server time zone.
                        dateStart = dateStart.Subtract(UserInformation.GetUserTimeZoneBias(dateStart));
                        // Each end is shifted by the user's bias for its own date, so a bias of +2
                        // hours turns a 10:00 entry into 08:00 stamped UTC. Taking the bias per
                        // date keeps both ends correct when the start and end fall on different
                        // sides of a daylight-saving change.
                        dateEnd = dateEnd.Subtract(UserInformation.GetUserTimeZoneBias(dateEnd));

                        // Make sure the end date is at least as late as the start date
                        if (dateEnd < dateStart)
                            dateEnd = dateStart;

                        // Set the start and end dates.
                        calendarEvent.DateStart = new DateTimeZone(dateStart, "UTC");
                        // Timed events are stored in UTC, unlike the floating LOCAL dates of
                        // all-day events.
                        calendarEvent.DateEnd = new DateTimeZone(dateEnd, "UTC");
                    }

                    // Update Attendees
                    if (!attendees.IsNullOrEmpty())
                    {
                        // The attendee list is rebuilt from the form on every save, so an invitee
                        // removed in the form drops out of the stored event.
                        calendarEvent.AttendeeList.Clear();
                        // With invitees the calendar method becomes REQUEST, which matches the
                        // text/calendar method of the invitation mail sent after the save.
                        parsedEvents.Method = MethodTypes.REQUEST;
                        // Captures the text between the first and last double quote of an entry as
                        // the display name, because .* is greedy.
                        Regex emailNameRegex = new Regex("\\\"(.*)\\\"");
                        Regex emailAddressRegex = new Regex(@"(.+@[^\(\);:,<>]+\.[a-zA-Z]{2,4})");
                        List<string> attendeesList = new List<string>();

                        //Set current user to organizer
                        calendarEvent.OrganizedBy.Address = "MAILTO:" + Global.CurrentUser.EmailAddress;
                        // The signed-in user becomes ORGANIZER even when saving into someone
                        // else's shared calendar. The address carries the MAILTO: prefix that
                        // iCalendar uses for calendar addresses.
                        calendarEvent.OrganizedBy.CommonName = Global.CurrentUser.FullName;

                        // Leading and trailing spaces, semicolons and commas are trimmed from the
                        // whole input before the addresses are extracted, and each parsed address
                        // is reduced to its Address text.
                        var actualAttendees =
                            EmailParser.GetEmailAddressesFromString(attendees.Trim(new char[] { ' ', ';', ',' }))
                                    .Select(address => new { address.Address })
                                    .ToArray();
                        // Collects invitees found busy. A single entry is enough to refuse the
                        // whole save.
                        var scheduledUsers = new List<string>();
                        // Parsed here without a local guard, so an unreadable start date throws
                        // into the inner catch. These are the times as entered, not the
                        // UTC-shifted values stored on the event above.
                        DateTime startOfDay = DateTime.Parse(startDate);
                        DateTime endOfDay;
                        if (endDate.IsNullOrEmpty())
                            endOfDay = startOfDay;
                        else
                            endOfDay = DateTime.Parse(endDate);

                        // Clash check. For each invitee on a domain this server lists, their
                        // default calendar is scanned for opaque events whose occurrences overlap
                        // the new time span.
                        foreach (var invitedUser in actualAttendees.ToList())
                        {
                            // Errors for a single invitee are swallowed, so a failed lookup for
                            // one address neither blocks the save nor marks that invitee busy.
                            try
                            {
                                if (EmailParser.IsValidEmail(invitedUser.Address))
                                {
                                    // tokens[0] is the user name and tokens[1] the domain of the
                                    // bare address returned by GetEmailAddress.
                                    string[] tokens = EmailParser.GetEmailAddress(invitedUser.Address).Split(new char[] { '@' });
                                    // Requires an exact domain-name match after listing, so
                                    // invitees on domains this server does not list skip the scan
                                    // entirely and can always be invited.
                                    var domain =
                                        RemoteWrapper.ListDomains(Global.CurrentUser, tokens[1], true)
                                                .Where(g => g.Name == tokens[1])
                                                .FirstOrDefault();
                                    if (domain != null)
                                    {
                                        // Always reads the invitee's calendar named "default";
                                        // other calendars they own are not checked.
                                        CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser,
                                                                                            tokens[1], tokens[0], "default");
                                        if (calData != null)
                                        {
                                            // Parses every stored record so that ParsedEvents can
                                            // be walked below.
                                            calData.ParseAllEvents();
                                            foreach (VCalendar buf in calData.ParsedEvents)
                                            {
                                                // Once an invitee is known to be busy, the rest of
                                                // their calendar is not scanned.
                                                if (scheduledUsers.Contains(invitedUser.Address))
                                                    break;


                                                foreach (CalendarEvent eventWithConflictCheck in buf.EventList)
                                                {
                                                    // Events marked free (Transparent) never count as a
                                                    // clash.
                                                    if (eventWithConflictCheck.Transparent == Transparencies.Transparent)
                                                        continue;

                                                    bool validattendee = true;

                                                    // An event in which the invitee is listed without an
                                                    // answer, meaning no status or NEEDS-ACTION, is
                                                    // ignored. Events with any other status for them,
                                                    // and events that do not list them at all, such as
                                                    // their own entries, go on to the time check.
                                                    foreach (Attendee invited in eventWithConflictCheck.AttendeeList)
                                                    {
                                                        if (invited.AddressStripped.EqualsInvariant(invitedUser.Address))
                                                        {
                                                            if (invited.ParticipationStatus.HasValue() &&
                                                                 !invited.ParticipationStatus.EqualsInvariant("NEEDS-ACTION"))
                                                            {
                                                                break;
                                                            }
                                                            validattendee = false;
                                                            break;
                                                        }
                                                    }

                                                    if (validattendee)
                                                    {
                                                        // Occurrences are expanded using the time-zone index
                                                        // from the signed-in user's mail settings, read from
                                                        // the cache for each candidate event.
                                                        int timeZoneIndexOfEvent = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                                        // DatesInRange yields the occurrence dates of the
                                                        // possibly recurring event that fall within the new
                                                        // event's span. MinValue entries are skipped just
                                                        // below.
                                                        foreach (DateTime dateCheck in eventWithConflictCheck.DatesInRange(startOfDay, endOfDay, buf, timeZoneIndexOfEvent))
                                                        {
                                                            if (dateCheck == DateTime.MinValue)
                                                                continue;

                                                            // With the occurrence date, calculate the event's begin and end time range for the occurrence
                                                            DateTime[] range = eventWithConflictCheck.Constrain(dateCheck, startOfDay); // startDate is the timezone for the start of the event at its origin

                                                            // A null window means Constrain produced no usable
                                                            // start and end for this occurrence, so it cannot
                                                            // clash.
                                                            if (range == null)
                                                                continue;

                                                            // Rare case, it is an all day event that is on the start day or end day but in a time zone other than that of the meeting originator
                                                            if (DateTime.Compare(startOfDay, range[0]) == 1 || DateTime.Compare(endOfDay, range[1]) == 1)
                                                            {
                                                                if (eventWithConflictCheck.UID == info.Guid)
                                                                    break;

                                                                if (!scheduledUsers.Any(p => p.EqualsInvariant(invitedUser.Address)))
                                                                {
                                                                    scheduledUsers.Add(invitedUser.Address);
                                                                }
                                                            }

                                                            // If the event is in the window
                                                            if ((range[0] < startOfDay && startOfDay < range[1]) || // partially overlaps, from semester start to week 3
                                                                (range[0] < endOfDay && calendarEvent.DateEnd.Date <= range[1]) || // encases the new event entirely, from semester start to sometime in the future
                                                                    ((startOfDay < range[0] && range[0] < endOfDay) || (startOfDay < range[1] && range[1] <= endOfDay)))
                                                            {
                                                                // The test above flags an occurrence that starts
                                                                // before the new start and ends after it, one that
                                                                // reaches past the new end, or one whose start or
                                                                // end falls inside the new span. An existing
                                                                // 10:00–11:00 and a new 10:30–11:30 meet the first
                                                                // clause. An occurrence of the event being edited
                                                                // never counts against itself; break leaves the date
                                                                // loop for that event.
                                                                if (eventWithConflictCheck.UID == info.Guid)
                                                                    break;

                                                                // Each busy address is recorded once, compared
                                                                // without regard to case.
                                                                if (!scheduledUsers.Any(p => p.EqualsInvariant(invitedUser.Address)))
                                                                {
                                                                    scheduledUsers.Add(invitedUser.Address);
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

                        // Any busy invitee refuses the whole save with the generic message,
                        // without naming who is busy. Nothing has been stored at this point.
                        if (scheduledUsers.Count > 0)
                        {
                            op.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                            op.Result = false;
                            return op;
                        }

                        // Second pass over the same addresses, reached only when no clash was
                        // found. It builds the ATTENDEE entries and the mail recipient list.
                        for (int i = 0; i < actualAttendees.Length; i++)
                        {
                            string toName = "";
                            string toAddress = "";
                            Match nameMatch = emailNameRegex.Match(actualAttendees[i].Address.Trim(new char[] { ' ', ';', ',' }));
                            Match addressMatch = emailAddressRegex.Match(actualAttendees[i].Address.Trim(new char[] { ' ', ';', ',' }));
                            bool bothValuesPresent = (nameMatch.Success && addressMatch.Success);
                            bool addressValuePresent = (!nameMatch.Success && addressMatch.Success);

                            // When both patterns match, the quoted text becomes the display name.
                            // An entry with a name but no matching address is skipped by the
                            // continue below.
                            if (bothValuesPresent)
                            {
                                toName = nameMatch.Groups[1].ToString();
                                toAddress = addressMatch.Groups[1].ToString();
                            }
                            else if (addressValuePresent)
                            {
                                toAddress = addressMatch.Groups[1].ToString();
                            }
                            else
                            {
                                continue;
                            }

                            string currentEmailAddress = Global.CurrentUser.EmailAddress;
                            // Inviting oneself aborts the save with a specific message, even if
                            // earlier attendees were already added to the in-memory event. Nothing
                            // has been stored yet.
                            if (String.Equals(toAddress, currentEmailAddress, StringComparison.InvariantCultureIgnoreCase))
                            {
                                op.Message = String.Format("{0},{1} {2}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation, GlobalStrings.CannotInviteSelf);
                                op.Result = false;
                                return op;
                            }

                            attendeesList.Add(toAddress);
                            // Each invitee is added as a required participant with RSVP=TRUE,
                            // which asks calendar clients to reply.
                            Attendee newRecord = new Attendee(toName, RoleTypes.REQ_PARTICIPANT, toAddress);
                            newRecord.Rsvp = "TRUE";
                            calendarEvent.AttendeeList.Add(newRecord);
                        }
                        // These bare addresses become the delivery list for the invitation mail.
                        invitedUsers = attendeesList.ToArray();
                    }

                    // Update Recurrence Information
                    if (!recurrenceInfo.IsNullOrEmpty())
                    {
                        // Positions after the first field are interpreted according to
                        // recurrInfo[0]. A missing position throws IndexOutOfRangeException, which
                        // ends in the inner catch's failure result.
                        string[] recurrInfo = recurrenceInfo.Split(new char[] { ',' });	//The available parameters are daily|weekly|monthly|yearly, every day/weekday of every month/year or specified day/weekday
                        // "once", compared without regard to case, skips rule building and goes to
                        // the else branch, which turns the existing rule off.
                        if (!recurrInfo[0].EqualsInvariant("once"))
                        {
                            // A fresh rule replaces any earlier one, so an edit never keeps stale
                            // days, counts or end dates from the old rule.
                            calendarEvent.RRule = new RecurringRule();
                            switch (recurrInfo[0])
                            {
                                // daily: when [1] is true the event repeats every N days, with N
                                // taken from [2] and 1 used when [2] is not a number. Otherwise,
                                // when [3] is true, it repeats on Monday to Friday only.
                                case "daily":
                                    calendarEvent.RRule.Frequency = RecurringRule.FrequencyTypes.Daily;
                                    if (recurrInfo[1].ToBool())
                                    {
                                        int frequency = 1;

                                        try
                                        {
                                            frequency = Convert.ToInt32(recurrInfo[2]);
                                        }
                                        catch
                                        {
                                            frequency = 1;
                                        }

                                        calendarEvent.RRule.Interval = frequency;
                                    }
                                    else if (recurrInfo[3].ToBool())
                                    {
                                        calendarEvent.RRule.SetDays(new DayOfWeek[] { 
                                                                DayOfWeek.Monday, 
                                                                DayOfWeek.Tuesday,
                                                                DayOfWeek.Wednesday,
                                                                DayOfWeek.Thursday,
                                                                DayOfWeek.Friday
                                                            });
                                    }
                                    break;
                                // weekly: [1] is the interval in weeks, defaulting to 1 when it is
                                // not a number. The chosen days come from a brace-delimited list
                                // inside the raw recurrenceInfo string, not from the comma-split
                                // positions.
                                case "weekly":
                                    calendarEvent.RRule.Frequency = RecurringRule.FrequencyTypes.Weekly;
                                    int weekNumber = 1;

                                    try
                                    {
                                        weekNumber = Convert.ToInt32(recurrInfo[1]);
                                    }
                                    catch
                                    {
                                        weekNumber = 1;
                                    }

                                    calendarEvent.RRule.Interval = weekNumber;
                                    // Want to select multiple days in a list, split the recurrinfo by commas
                                    // available choices monday - sunday
                                    int startindex = 0;
                                    int endindex = 0;
                                    // The day list is taken from between the first '{' and the
                                    // last '}' of the whole recurrenceInfo text. Braces and quotes
                                    // are blanked out before the text is split on commas.
                                    startindex = recurrenceInfo.IndexOf("{");
                                    endindex = recurrenceInfo.LastIndexOf("}");
                                    var infoOfBracket = recurrenceInfo.Substring(startindex, endindex - startindex - 1).Replace(new char[] { '{', '}', '"' }, ' ').Trim().Split(new char[] { ',' }).ToList();

                                    List<DayOfWeek> selectedDays = new List<DayOfWeek>();
                                    // Each piece must parse as a DayOfWeek member name such as
                                    // Monday. Enum.Parse throws otherwise, and the whole save
                                    // fails.
                                    foreach (var day in infoOfBracket.Select(day => new { Day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), day) }))
                                    {
                                        selectedDays.Add(day.Day);
                                    }
                                    calendarEvent.RRule.SetDays(selectedDays.ToArray());


                                    // Sets the week start to Sunday, which decides where each
                                    // counted week begins when the interval is more than 1.
                                    calendarEvent.RRule.WeekStart = DayOfWeek.Sunday;
                                    break;
                                // monthly: [1] is the interval in months. When [2] is true, [3]
                                // gives the day of the month; otherwise, when [4] is true, [5] and
                                // [6] give an nth weekday.
                                case "monthly":
                                    calendarEvent.RRule.Frequency = RecurringRule.FrequencyTypes.Monthly;
                                    int frequencyNumber = 1;
                                    int monthNumber = 1;

                                    try
                                    {
                                        monthNumber = Convert.ToInt32(recurrInfo[1]);
                                    }
                                    catch
                                    {
                                        monthNumber = 1;
                                    }

                                    calendarEvent.RRule.Interval = monthNumber;

                                    if (recurrInfo[2].ToBool())
                                    {
                                        try
                                        {
                                            frequencyNumber = Convert.ToInt32(recurrInfo[3]);
                                        }
                                        catch
                                        {
                                            frequencyNumber = 1;
                                        }

                                        calendarEvent.RRule.SetMonthDays(new int[] { frequencyNumber });
                                    }
                                    else if (recurrInfo[4].ToBool())
                                    {
                                        // [5] is a zero-based position, so "0" means the first
                                        // such weekday. Position 4 gives 5, which is stored as -1,
                                        // the iCalendar form for the last such weekday of the
                                        // month. Unlike the guarded fields, a non-number here
                                        // throws and fails the save.
                                        frequencyNumber = Convert.ToInt32(recurrInfo[5]) + 1;
                                        frequencyNumber = frequencyNumber == 5 ? -1 : frequencyNumber;
                                        DayOfWeek day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), recurrInfo[6]);
                                        calendarEvent.RRule.SetXthDays(new XthDay[] { new XthDay(day, frequencyNumber) });
                                    }

                                    break;
                                // yearly: when [1] is true, [2] is a zero-based month and [3] the
                                // day of that month. Otherwise, when [4] is true, [5] and [6] give
                                // an nth weekday in the zero-based month [7].
                                case "yearly":
                                    calendarEvent.RRule.Frequency = RecurringRule.FrequencyTypes.Yearly;
                                    int yearlyFrequency = 1;

                                    if (recurrInfo[1].ToBool())
                                    {
                                        // +1 turns the zero-based month index into the 1–12
                                        // numbering that BYMONTH uses, so "0" becomes January.
                                        calendarEvent.RRule.SetMonths(new int[] { Convert.ToInt32(recurrInfo[2]) + 1 });
                                        try
                                        {
                                            // Here yearlyFrequency carries the day of the month
                                            // from [3], with 1 used when that field is not a
                                            // number.
                                            yearlyFrequency = Convert.ToInt32(recurrInfo[3]);
                                        }
                                        catch
                                        {
                                            yearlyFrequency = 1;
                                        }

                                        calendarEvent.RRule.SetMonthDays(new int[] { yearlyFrequency });
                                    }
                                    else if (recurrInfo[4].ToBool())
                                    {
                                        calendarEvent.RRule.SetMonths(new int[] { Convert.ToInt32(recurrInfo[7]) + 1 });
                                        yearlyFrequency = Convert.ToInt32(recurrInfo[5]) + 1;
                                        // Maps position 4 to -1, meaning the last such weekday, as
                                        // in the monthly branch.
                                        yearlyFrequency = yearlyFrequency == 5 ? -1 : yearlyFrequency;
                                        DayOfWeek day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), recurrInfo[6]);
                                        calendarEvent.RRule.SetXthDays(new XthDay[] { new XthDay(day, yearlyFrequency) });
                                    }

                                    break;
                            }

                            // Count is 1 only for the GetDates call below and is set back to 0
                            // straight after it, so the end settings further down start from a
                            // cleared count.
                            calendarEvent.RRule.Count = 1;
                            DateTime begin = DateTime.MinValue;
                            DateTime end = DateTime.MinValue;
                            try
                            {
                                // Same parse and MinValue rules as the date handling above. Note
                                // that begin is the entered local value, not the UTC-shifted
                                // start.
                                begin = DateTime.Parse(startDate);

                                if (endDate.IsNullOrEmpty())
                                    end = begin;
                                else
                                    end = DateTime.Parse(endDate);
                            }
                            catch
                            {
                                begin = DateTime.MinValue;
                                end = DateTime.MinValue;
                            }

                            if (begin > end && !isAllDay)
                            {
                                begin = DateTime.MinValue;
                                end = DateTime.MinValue;
                            }

                            // eventList holds the dates GetDates produces from the entered start.
                            // Its first entry, when there is one, becomes the event's new start
                            // below.
                            DateTime[] eventList = calendarEvent.RRule.GetDates(begin);

                            calendarEvent.RRule.Count = 0;

                            //Set enddatetime after choosing recurring date
                            string[] endRecurrenceInfoArray;

                            if (endrecurrenceInfo.ContainsInvariant("endby"))
                            {
                                // An end-by value is split into at most two parts, so a date text
                                // containing commas stays whole in the second part.
                                endRecurrenceInfoArray = endrecurrenceInfo.Split(new string[] { "," }, 2, StringSplitOptions.None);
                            }
                            else
                            {
                                // Other values are split with empty pieces dropped. A first token
                                // other than the two handled below leaves COUNT at 0 and UNTIL
                                // unset, so the series has no end.
                                endRecurrenceInfoArray = endrecurrenceInfo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                            }

                            switch (endRecurrenceInfoArray[0])
                            {
                                case "endAfter":
                                    // "endAfter,N" stores N as COUNT. A non-number throws into the
                                    // inner catch.
                                    calendarEvent.RRule.Count = Convert.ToInt32(endRecurrenceInfoArray[1]);
                                    break;
                                case "endBy":
                                    // "endBy,date" stores the parsed date as UNTIL, read in the
                                    // server's current culture.
                                    DateTime Until = DateTime.Parse(endRecurrenceInfoArray[1]);
                                    calendarEvent.RRule.Until = Until;
                                    break;
                            }

                            if (eventList.Length > 0)
                            {
                                // The duration comes from the DTSTART and DTEND set above, so an
                                // event moved onto the first occurrence keeps its entered length.
                                TimeSpan duration = calendarEvent.Duration;

                                if (isAllDay)
                                {
                                    // All-day series stay in floating LOCAL time. Adding the
                                    // duration keeps a multi-day span, for example one day for a
                                    // single-day event.
                                    calendarEvent.DateStart = new DateTimeZone(eventList[0].Date, "LOCAL");
                                    calendarEvent.DateEnd = new DateTimeZone(eventList[0].Date.Add(duration), "LOCAL");
                                }
                                else
                                {
                                    // The owner's zone is found by matching the TimeZoneIndex in
                                    // their mail settings against the default zone table, so that
                                    // a VTIMEZONE describing it can travel with the event.
                                    EvbeDex.Common.TimeZone.TimeZoneInfo[] timeZonesDefaults = TimeZoneImporter.ImportDefaults();
                                    EvbeDex.Common.TimeZone.TimeZoneInfo timeZoneFound = null;
                                    foreach (EvbeDex.Common.TimeZone.TimeZoneInfo buf in timeZonesDefaults)
                                    {
                                        // The owner's mail settings are fetched on every pass of
                                        // this loop, and the first matching index wins.
                                        if (buf.Index == UserCache.GetUsersMailSettings(Global.CurrentUser, info.ResourceOwner).TimeZoneIndex)
                                        {
                                            timeZoneFound = buf;
                                            break;
                                        }
                                    }
                                    // A user on the server's zone (index -1) matches none of the table.
                                    if (timeZoneFound == null)
                                        timeZoneFound = TimeZoneImporter.GetCurrentTimeZone();

                                    VTimeZone timeZone = new VTimeZone();
                                    string displayName = timeZoneFound.DisplayName;
                                    // Drops everything up to and including the first ") ", so
                                    // "(UTC-05:00) Eastern Time" gives the TZID "Eastern Time". A
                                    // name without that marker is used whole.
                                    int offsetIndex = displayName.IndexOf(") ");
                                    if (offsetIndex > -1)
                                        displayName = displayName.Substring(offsetIndex + 2);
                                    timeZone.TZID = displayName;

                                    // Uses the server's local zone when the table entry carries no
                                    // system zone.
                                    System.TimeZoneInfo systemTimeZone = timeZoneFound.SystemTZI != null ? timeZoneFound.SystemTZI : System.TimeZoneInfo.Local;
                                    if (systemTimeZone.SupportsDaylightSavingTime)
                                    {
                                        // Each .NET adjustment rule yields a DAYLIGHT and a
                                        // STANDARD sub-component. DAYLIGHT moves from the base
                                        // offset to base plus DaylightDelta, for example +01:00 to
                                        // +02:00 with a one-hour delta, and STANDARD moves back.
                                        foreach (System.TimeZoneInfo.AdjustmentRule buff in systemTimeZone.GetAdjustmentRules())
                                        {
                                            VTimeZoneProp daylightProp = new VTimeZoneProp();
                                            daylightProp.DateStart = new DateTimeZone(buff.DateStart, "LOCAL");
                                            daylightProp.OffsetFrom = systemTimeZone.BaseUtcOffset;
                                            daylightProp.OffsetTo = buff.DaylightDelta.Add(systemTimeZone.BaseUtcOffset);
                                            daylightProp.Type = "DAYLIGHT";
                                            daylightProp.Name = systemTimeZone.DaylightName;
                                            daylightProp.RRule = new RecurringRule(RecurringRule.FrequencyTypes.Yearly, 1);
                                            daylightProp.RRule.SetMonths(new int[] { buff.DaylightTransitionStart.Month });
                                            // The transition recurs yearly in its month on its nth
                                            // weekday. In .NET's TransitionTime, Week 5 means the
                                            // last such week, which is written here as -1.
                                            daylightProp.RRule.SetXthDays(new XthDay[] { new XthDay(buff.DaylightTransitionStart.DayOfWeek, buff.DaylightTransitionStart.Week == 5 ? -1 : buff.DaylightTransitionStart.Week) });
                                            timeZone.RuleList.Add(daylightProp);

                                            VTimeZoneProp globalProp = new VTimeZoneProp();
                                            // STANDARD starts at the adjustment rule's end date
                                            // and DAYLIGHT at its start date, so each rule's
                                            // period is bounded by its pair of sub-components.
                                            globalProp.DateStart = new DateTimeZone(buff.DateEnd, "LOCAL");
                                            globalProp.OffsetFrom = buff.DaylightDelta.Add(systemTimeZone.BaseUtcOffset);
                                            globalProp.OffsetTo = systemTimeZone.BaseUtcOffset;
                                            globalProp.Type = "STANDARD";
                                            globalProp.Name = systemTimeZone.StandardName;
                                            globalProp.RRule = new RecurringRule(RecurringRule.FrequencyTypes.Yearly, 1);
                                            globalProp.RRule.SetMonths(new int[] { buff.DaylightTransitionEnd.Month });
                                            globalProp.RRule.SetXthDays(new XthDay[] { new XthDay(buff.DaylightTransitionEnd.DayOfWeek, buff.DaylightTransitionEnd.Week == 5 ? -1 : buff.DaylightTransitionEnd.Week) });
                                            timeZone.RuleList.Add(globalProp);
                                        }
                                    }
                                    else
                                    {
                                        // A zone without daylight saving gets a single STANDARD
                                        // part with equal from and to offsets and a fixed early
                                        // start.
                                        VTimeZoneProp globalProp = new VTimeZoneProp();
                                        globalProp.OffsetFrom = systemTimeZone.BaseUtcOffset;
                                        globalProp.OffsetTo = systemTimeZone.BaseUtcOffset;
                                        globalProp.Type = "STANDARD";
                                        globalProp.Name = systemTimeZone.StandardName;
                                        globalProp.DateStart = new DateTimeZone(new DateTime(1601, 01, 01, 00, 00, 01), "LOCAL");
                                        timeZone.RuleList.Add(globalProp);
                                    }

                                    // Set timezone data to the parsed event file
                                    parsedEvents.TimeZoneList.Clear();
                                    // Replaces any stored zones, so the calendar carries exactly
                                    // this one VTIMEZONE, which the TZID on DTSTART and DTEND
                                    // refers to.
                                    parsedEvents.TimeZoneList.Add(timeZone);

                                    // eventList[0] is written as wall-clock time in that zone, and
                                    // the end keeps the same duration.
                                    calendarEvent.DateStart = new DateTimeZone(eventList[0], timeZone.TZID);
                                    calendarEvent.DateEnd = new DateTimeZone(eventList[0].Add(duration), timeZone.TZID);
                                }
                            }
                        }
                        else
                        {
                            // negate the rrule
                            calendarEvent.RRule.Frequency = RecurringRule.FrequencyTypes.None;
                        }
                    }

                    // Update Alerts
                    if (reminder != 0)
                    {
                        // Index i of this table pairs with entry i of RemindersList, so the chosen
                        // option's position selects the lead time: 3 means 15 minutes and 17 means
                        // 24 hours. An index outside 0–22 throws, and the save fails.
                        TimeSpan[] spans = new TimeSpan[] { 
                            new TimeSpan(0),					//0
														new TimeSpan(0, 5, 0),				//1
														new TimeSpan(0, 10, 0),				//2
														new TimeSpan(0, 15, 0),				//3
														new TimeSpan(0, 30, 0),				//4
														new TimeSpan(1, 0, 0),				//5
														new TimeSpan(2, 0, 0),				//6
														new TimeSpan(3, 0, 0),				//7
														new TimeSpan(4, 0, 0),				//8
														new TimeSpan(5, 0, 0),				//9
														new TimeSpan(6, 0, 0),				//10
														new TimeSpan(7, 0, 0),				//11
														new TimeSpan(8, 0, 0),				//12
														new TimeSpan(9, 0, 0),				//13
														new TimeSpan(10, 0, 0),				//14
														new TimeSpan(11, 0, 0),				//15
														new TimeSpan(12, 0, 0),				//16
														new TimeSpan(24, 0, 0),				//17
														new TimeSpan(2, 0, 0, 0),			//18
														new TimeSpan(3, 0, 0, 0),			//19
														new TimeSpan(4, 0, 0, 0),			//20
														new TimeSpan(7, 0, 0, 0),			//21
														new TimeSpan(14, 0, 0, 0)			//22
													};
                        // Existing alarms are cleared only when a reminder is chosen, so with
                        // index 0 an edited event keeps whatever alarms it already had.
                        calendarEvent.AlarmList.Clear();
                        //Set alert description
                        alarm.Description = description2;
                        alarm.Summary = summary;

                        // With notification on, the alarm is an EMAIL alarm addressed to
                        // notifyEmail when that is non-empty, and otherwise to the calendar owner.
                        // A null notifyEmail throws at Length and the save fails.
                        if (doNotification)
                        {
                            alarm.Action = "EMAIL";
                            if (notifyEmail.Length > 0)
                                alarm.AttendeeList.Add(new Attendee("", RoleTypes.REQ_PARTICIPANT, "MAILTO:" + notifyEmail));
                            else
                                alarm.AttendeeList.Add(new Attendee("", RoleTypes.REQ_PARTICIPANT, "MAILTO:" + info.ResourceOwner));

                        }
                        else
                        {
                            // Without notification the alarm is a DISPLAY alarm, so no address is
                            // attached.
                            alarm.Action = "DISPLAY";
                        }

                        // Negating the span places the trigger before the start; index 3, for
                        // example, gives -15 minutes.
                        alarm.Trigger = new Alarm.AlarmTrigger(spans[reminder].Negate(), false);
                        calendarEvent.AlarmList.Add(alarm);
                    }

                    // An edited event is already inside the parsed list, so only a new event is
                    // appended here.
                    if (!isEdit)
                        parsedEvents.EventList.Add(calendarEvent);

                    // Detect issues with existing event update or new event
                    if (isEdit && existingEvent != null)
                    {
                        // Replaces the stored record's iCalendar text with the re-serialized
                        // calendar and sets NextEvent to the current UTC time.
                        existingEvent.Data = parsedEvents.ToString();
                        existingEvent.NextEvent = DateTime.UtcNow;
                    }
                    else
                    {
                        // New events, and edits whose record was not found, get a fresh record
                        // keyed by the event's UID.
                        existingEvent = new CalendarEventData();
                        existingEvent.UID = calendarEvent.UID;
                        existingEvent.Data = parsedEvents.ToString();
                        existingEvent.NextEvent = DateTime.UtcNow;
                        // Any record already held under this UID is removed first, keeping one
                        // record per UID in the calendar's event list.
                        calendarData.Events.Remove(calendarData.FindEvent(existingEvent.UID));
                        calendarData.Events.Add(existingEvent);
                    }

                    // set the sensitivity value now
                    existingEvent.SensitivityType = bool.Parse(isPrivate) ? SensitivityTypes.Private : SensitivityTypes.Normal;

                    // Grab Calendar data and modify with new event data
                    try
                    {
                        // When the calendar's mailbox path ends with this fixed marker, an empty
                        // id is passed; otherwise the calendar's UniqueID selects where
                        // UpdateCalendarEvents writes.
                        string inboxUniqueId = calendarData.MailboxCalendarPath.EndsWith("AE1279A3") ? "" : calendarData.UniqueID;
                        // Writes the whole calendar back for the owner's user name. The tag text
                        // and the false flag are passed through as given.
                        RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, info.ResourceOwner.Split(new char[] { '@' })[0], inboxUniqueId, calendarData, "WebInterface-Appointment", false);
                    }
                    catch
                    {
                        // A failed write returns failure with the two strings joined by a space
                        // rather than the comma used by the other failure paths.
                        op.Message = String.Format("{0} {1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                        op.Result = false;
                        return op;
                    }
                }
                catch
                {
                    op.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                    op.Result = false;
                    return op;
                }

                // The invitation is sent only after the calendar has been stored, and any error
                // while building or sending the mail is swallowed, so the call still reports
                // success.
                if (!attendees.IsNullOrEmpty())
                {

                    // Mail settings are those of the signed-in user, who sends the invitation, not
                    // those of the calendar owner.
                    ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    string replyToEmail = settings.ReplyToAddress.Trim();
                    // An empty reply-to setting falls back to the user's own address.
                    if (replyToEmail.Length == 0)
                        replyToEmail = Global.CurrentUser.EmailAddress;
                    try
                    {
                        string displayAs = settings.UserContactInfo.DisplayAs.Trim();
                        string email = Global.CurrentUser.EmailAddress;
                        // With a display name configured, From becomes "Name" <address>; otherwise
                        // it is the bare address.
                        if (displayAs.Length > 0)
                            email = "\"" + displayAs + "\" <" + email + ">";
                        // The body is the serialized calendar sent as text/calendar with
                        // method=REQUEST, in the user's text encoding and with Base64 transfer
                        // encoding.
                        MimeMessageCreator message = new MimeMessageCreator("text", "calendar; method=REQUEST", settings.TextEncoding, MIMETransferEncoding.Base64);
                        message.Data = parsedEvents.ToString();
                        message.From = email;
                        // The subject is the event summary, header-encoded for the user's text
                        // encoding, with the header name passed along to the encoder.
                        message.Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(calendarEvent.Summary, settings.TextEncoding, "Subject: ").text;
                        message.Date = TextHelper.GetRFC822Date();
                        // The To header shows the attendees as typed, while the actual delivery
                        // list passed to SendMessage is the parsed addresses in invitedUsers.
                        message.To = ComposeHelper.GetEncodedEmailAddressList(attendees, settings.TextEncoding);
                        message.SetHeader("Reply-To", replyToEmail);
                        RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, invitedUsers, message.ToString(), true);
                    }
                    catch { }
                }

                // Success is reported once the calendar is stored, whatever happened with the
                // mail.
                op.Result = true;
                return op;
            }
            catch
            {
                // Catches anything thrown outside the inner guard, such as a failed share check,
                // and returns the same generic failure shape.
                op.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                op.Result = false;
                return op;
            }
        }

        #endregion

        #region Private Methods

        /// <summary />
        private void SetupEvent()
        {
            // Builds the whole form as one HTML string and assigns it to ltrlEvent at the end.
            // When a guid is given, the fields are filled from the stored event; otherwise
            // defaults are used, such as 09:00 to 10:00 today.
            var eventBuilder = new StringBuilder();
            // The list opened here is closed by the markup of whichever branch completes, and by
            // the catch when rendering stops part way.
            eventBuilder.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");
            try
            {
                #region Init Event Parameters

                var jss = new JavaScriptSerializer();
                var info = new EventInfo();

                #endregion

                #region Header and Nav Info

                // True for the user's own calendar. Shared calendars clear it, which leaves the
                // category picker out of the form.
                bool AddedToFolder = true;

                // The title begins with New or Edit plus the appointment word, chosen only by
                // whether a guid was given.
                StringBuilder headerTitle = new StringBuilder(String.Format("{0} {1}", (!Guid.HasValue()) ? GlobalStrings.New : GlobalStrings.Edit, GlobalStrings.Appointment));
                try
                {
                    // Own calendar: the title gets the friendly name of the selected personal
                    // calendar.
                    if (OwnerId.IsNullOrEmpty())
                    {
                        var calendars = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar);

                        ZallaLio.Config.CalendarTaskViewSettings selectedCalendar = null;
                        // An empty CalID or "default" picks the calendar flagged IsDefault; any
                        // other value picks a non-default calendar with that UID.
                        if (CalID.IsNullOrEmpty() || CalID.EqualsInvariant("default"))
                        {
                            selectedCalendar = calendars.FirstOrDefault(p => p.IsDefault);
                        }
                        else
                        {
                            selectedCalendar = calendars.FirstOrDefault(p => !p.IsDefault && p.UID == CalID);
                        }

                        if (selectedCalendar != null)
                        {
                            // Friendly names are HTML-encoded because a Label writes its Text into
                            // the page without escaping.
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(selectedCalendar.FriendlyName));
                        }
                    }
                    else
                    {
                        // Shared calendar: the name comes from the first calendar share connector
                        // whose owner user name equals OwnerId.
                        var sharedUser = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.Calendar && p.OwnerUsername == OwnerId);
                        if (sharedUser != null)
                        {
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(sharedUser.FriendlyName));
                        }
                    }

                }
                finally
                {
                    // finally sets the title even when a lookup above throws. The exception still
                    // propagates to the outer catch.
                    lblHeaderTitle.Text = headerTitle.ToString();
                }

                #endregion

                // Edit path. Only an event found under the guid produces form fields; otherwise
                // only the opening list tag is written.
                if (Guid.HasValue())
                {
                    // Read in event parameters
                    CalendarData calendarData;
                    CalendarEventData calendarEventData;

                    string owner = "";
                    if (OwnerId.HasValue())
                    {
                        // Shared calendar: categories are hidden, the owner becomes OwnerId at the
                        // current user's domain, and the event is flagged shared for SaveEvent.
                        AddedToFolder = false;
                        // Keep navigation history
                        owner = OwnerId + "@" + Global.CurrentUser.Domain;
                        this.NavHistory.Value = OwnerId + "," + Guid + "," + CalID;
                        info.IsShared = true;
                    }
                    else
                    {
                        // Own calendar: the owner is the signed-in user's name, and the navigation
                        // token omits the owner.
                        owner = Global.CurrentUser.UserName;
                        this.NavHistory.Value = Guid + "," + CalID;
                    }

                    info.ResourceOwner = owner;

                    // Variable pre-population based on event guid
                    calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, owner.Split(new char[] { '@' })[0], CalID);
                    // FindEvent returns null when the guid is not in this calendar; nothing else
                    // is rendered in that case.
                    calendarEventData = calendarData.FindEvent(Guid);

                    if (calendarEventData != null)
                    {
                        // The record's text is parsed, and only the event whose UID equals the
                        // guid is rendered; other events in the same record are skipped.
                        VCalendar parsedEvents = VCalendar.Parse(calendarEventData.Data);
                        foreach (CalendarEvent item in parsedEvents.EventList)
                        {
                            if (item.UID != Guid)
                                continue;

                            info.Guid = Guid;
                            // EventParameters now carries ResourceOwner, IsShared and Guid, the
                            // state SaveEvent uses to reload and check this event.
                            string encodedEventData = jss.Serialize(info);
                            this.EventParameters.Value = encodedEventData;

                            // Column Variable Assignments
                            string stringBuilder = "";

                            #region Append Subject

                            eventBuilder.AppendFormat("<li>");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                            // Every stored value placed in an attribute or a textarea is
                            // HTML-encoded, so quotes and angle brackets in the event text do not
                            // break the markup.
                            eventBuilder.AppendFormat("<input id=\"eventSummary\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\" value=\"{0}\"/>", HttpUtility.HtmlEncode(item.Summary));
                            eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion

                            #region Append Attendees

                            string attendees = "";
                            foreach (Attendee invited in item.AttendeeList)
                            {
                                // A name is quoted and followed by the address in angle brackets,
                                // the form that SaveEvent's name and address patterns read back.
                                // An entry without a name is the bare address, and every entry
                                // ends with "; ".
                                string invitedName = (invited.CommonName != "") ? "\"" + invited.CommonName + "\" " : ""; //Attendee's email as seen in clients such as outlook
                                string invitedAddress = invited.AddressStripped;

                                // The signed-in user's own entry is replaced by the organizer's
                                // address, so the field sent back on save does not contain the
                                // user, which SaveEvent's self-invite check would reject.
                                if (String.Compare(invitedAddress, Global.CurrentUser.EmailAddress, true, CultureInfo.InvariantCulture) == 0)
                                {
                                    string organizer = item.OrganizedBy.AddressStripped;
                                    attendees = attendees + organizer + "; ";
                                }
                                else
                                {
                                    attendees = attendees + invitedName + (invitedName == "" ? invitedAddress : "<" + invitedAddress + ">") + "; ";
                                }
                            }

                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Attendees);
                            eventBuilder.AppendFormat("<input id=\"eventAttendees\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\" value=\"{0}\" />", HttpUtility.HtmlEncode(attendees));
                            eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion

                            #region Append Location

                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EventInput_Location);
                            eventBuilder.AppendFormat("<input id=\"eventLocation\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\" value=\"{0}\"/>", HttpUtility.HtmlEncode(item.Location));
                            eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion

                            #region Append Option Switches

                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                            #region Notification

                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            // The notification address box starts with the calendar owner's
                            // address.
                            eventBuilder.AppendFormat("<input id=\"eventNotify\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", HttpUtility.HtmlEncode(owner));
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            // Check if event contains notification
                            eventBuilder.AppendFormat("<div class=\"slider-container\">");
                            eventBuilder.AppendFormat("<select id=\"sliderNotify\" data-role=\"slider\" class=\"ui-slider-switch\">");

                            // The switch shows Notify when the alarm text contains EMAIL, which is
                            // the action SaveEvent writes for notifying alarms.
                            if (!item.AlarmCsv.ContainsInvariant("EMAIL"))
                            {
                                eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.DoNotNotify);
                                eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Notify);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"false\">{0}</option>", GlobalStrings.DoNotNotify);
                                eventBuilder.AppendFormat("<option value=\"true\" selected=\"selected\">{0}</option>", GlobalStrings.Notify);
                            }

                            eventBuilder.AppendFormat("</select>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion

                            eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");

                            #region Status Info

                            eventBuilder.AppendFormat("<div id=\"statusContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                            eventBuilder.AppendFormat("<select id=\"eventStatusSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                            // Option values are the Transparencies member names, which SaveEvent
                            // parses back with Enum.Parse.
                            if (item.Transparent == Transparencies.Opaque)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", Transparencies.Opaque, GlobalStrings.Busy);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", Transparencies.Transparent, GlobalStrings.Free);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", Transparencies.Opaque, GlobalStrings.Busy);
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", Transparencies.Transparent, GlobalStrings.Free);
                            }
                            eventBuilder.AppendFormat("</select>");
                            #endregion

                            #region Reminders
                            eventBuilder.AppendFormat("<div id=\"reminderContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                            eventBuilder.AppendFormat("<select id=\"eventReminderSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                            if (item.AlarmList.Count > 0)
                            {
                                // The same lead-time table as in SaveEvent, used here in reverse:
                                // an alarm's lead time is rounded up to the first entry that is
                                // not shorter than it.
                                TimeSpan[] spans = new TimeSpan[] { 
                                        new TimeSpan(0),					//0
                                        new TimeSpan(0, 5, 0),				//1
                                        new TimeSpan(0, 10, 0),				//2
                                        new TimeSpan(0, 15, 0),				//3
                                        new TimeSpan(0, 30, 0),				//4
                                        new TimeSpan(1, 0, 0),				//5
                                        new TimeSpan(2, 0, 0),				//6
                                        new TimeSpan(3, 0, 0),				//7
                                        new TimeSpan(4, 0, 0),				//8
                                        new TimeSpan(5, 0, 0),				//9
                                        new TimeSpan(6, 0, 0),				//10
                                        new TimeSpan(7, 0, 0),				//11
                                        new TimeSpan(8, 0, 0),				//12
                                        new TimeSpan(9, 0, 0),				//13
                                        new TimeSpan(10, 0, 0),				//14
                                        new TimeSpan(11, 0, 0),				//15
                                        new TimeSpan(12, 0, 0),				//16
                                        new TimeSpan(24, 0, 0),				//17
                                        new TimeSpan(2, 0, 0, 0),			//18
                                        new TimeSpan(3, 0, 0, 0),			//19
                                        new TimeSpan(4, 0, 0, 0),			//20
                                        new TimeSpan(7, 0, 0, 0),			//21
                                        new TimeSpan(14, 0, 0, 0)			//22
                                    };

                                string[] reminderValues = RemindersList();
                                string buffReminderValue = "";

                                foreach (Alarm buffAlarm in item.AlarmList)
                                {
                                    // Negating the relative trigger gives the lead time, so an
                                    // alarm 20 minutes before the start maps to index 4, the
                                    // 30-minute option.
                                    TimeSpan time = buffAlarm.Trigger.Relative.Negate();

                                    // With several alarms the last one decides. A lead time over
                                    // 14 days matches no entry and leaves the previous choice in
                                    // place.
                                    for (int x = 0; x < spans.Length; x++)
                                    {
                                        if (spans[x] >= time)
                                        {
                                            buffReminderValue = reminderValues.ToArray()[x];
                                            break;
                                        }
                                    }
                                }


                                // The selection is matched by label text, so the option whose
                                // label equals the chosen entry is marked selected.
                                foreach (String reminder in reminderValues)
                                {
                                    if (reminder.EqualsInvariant(buffReminderValue))
                                    {
                                        eventBuilder.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", reminder, reminder);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                                    }
                                }
                            }
                            else
                            {
                                foreach (String reminder in RemindersList())
                                {
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                                }

                            }
                            eventBuilder.AppendFormat("</select>");
                            eventBuilder.AppendFormat("</div>");
                            #endregion


                            #region Category
                            // Stored categories are split on commas and trimmed into a
                            // case-insensitive set, so " blue" and "Blue" both select the Blue
                            // option.
                            var existingCategories = item.Categories.Split(new Char[] { ',' });
                            HashSet<string> foundCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var cat in existingCategories)
                            {
                                foundCategories.Add(cat.Trim());
                            }
                            string[] allowedCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                            // Only the user's allowed categories are listed; a stored category
                            // that is not among them does not appear in the picker.
                            if (AddedToFolder)
                            {
                                eventBuilder.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"eventCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                eventBuilder.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);
                                if (allowedCategories.Length > 0)
                                {
                                    for (int i = 0; i < allowedCategories.Length; i++)
                                    {
                                        if (foundCategories.Contains(allowedCategories[i]))
                                            eventBuilder.AppendFormat("<option selected=\"selected\" value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(allowedCategories[i]));
                                        else
                                            eventBuilder.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(allowedCategories[i]));
                                    }
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                            }
                            #endregion
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                            #endregion

                            #region Date-Time Info
                            // Start and end are converted from their stored form to the user's
                            // time zone, each using the bias for its own date.
                            DateTime dateStart = parsedEvents.Adjust(item.DateStart, UserInformation.GetUserTimeZoneBias(item.DateStart.Date));
                            DateTime dateEnd = parsedEvents.Adjust(item.DateEnd, UserInformation.GetUserTimeZoneBias(item.DateEnd.Date));

                            bool allDay = item.IsAllDay();
                            // Any class other than PUBLIC counts as private for the switch below.
                            bool privateEvent = (item.Class != ClassTypes.Public);


                            #region StartDate
                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartDate);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            // The single-quoted JSON text is written without surrounding quotes
                            // after data-options=, so the browser sees data-options='{...}'.
                            stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                            // Dates are written as yyyy-MM-dd, and the time pickers receive hh:mm
                            // tt, the 12-hour form with AM/PM that timeFormatOverride 12 selects.
                            eventBuilder.AppendFormat("<input id=\"StartDatePicker\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>", stringBuilder, dateStart.ToString("yyyy-MM-dd"));

                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                            #endregion
                            #region StartTime
                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartTime);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            stringBuilder = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                            eventBuilder.AppendFormat("<input id=\"StartTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />", stringBuilder, dateStart.ToString("hh:mm tt"));

                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                            #endregion
                            #region EndDate
                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTime);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                            eventBuilder.AppendFormat("<input id=\"EndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>", stringBuilder, dateEnd.ToString("yyyy-MM-dd"));

                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");

                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                            #endregion
                            #region EndTime
                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTimeDuration);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            stringBuilder = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                            eventBuilder.AppendFormat("<input id=\"EndTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />", stringBuilder, dateEnd.ToString("hh:mm tt"));

                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                            #endregion

                            #region All Day

                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.AllDay);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            // Check if the event is an all day event
                            eventBuilder.AppendFormat("<div class=\"slider-container\">");
                            eventBuilder.AppendFormat("<select id=\"sliderAllDay\" data-role=\"slider\" class=\"ui-slider-switch\">");

                            if (!allDay)
                            {
                                eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.No);
                                eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Yes);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"false\">{0}</option>", GlobalStrings.No);
                                eventBuilder.AppendFormat("<option value=\"true\" selected=\"selected\">{0}</option>", GlobalStrings.Yes);

                            }

                            eventBuilder.AppendFormat("</select>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion

                            #region Private
                            eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                            eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.PrivateEvent);
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                            // Check if the event is a private event
                            eventBuilder.AppendFormat("<div class=\"slider-container\">");
                            eventBuilder.AppendFormat("<select id=\"sliderPrivateEvent\" data-role=\"slider\" class=\"ui-slider-switch\">");

                            if (!privateEvent)
                            {
                                eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.No);
                                eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Yes);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"false\">{0}</option>", GlobalStrings.No);
                                eventBuilder.AppendFormat("<option value=\"true\" selected=\"selected\">{0}</option>", GlobalStrings.Yes);

                            }

                            eventBuilder.AppendFormat("</select>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</div>");
                            eventBuilder.AppendFormat("</fieldset>");
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            #endregion
                            #endregion

                            #region Description

                            eventBuilder.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                            eventBuilder.AppendFormat("</div>");

                            eventBuilder.AppendFormat("<textarea id=\"eventDescription\" class=\"compose-input-adjust-textarea\">{0}</textarea>", HttpUtility.HtmlEncode(item.Description));
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                            eventBuilder.AppendFormat("</li>");
                            eventBuilder.AppendFormat("</ul>");



                            #endregion

                            // The event's rule decides which recurrence panel is pre-filled; the
                            // panels for other frequencies are rendered with defaults.
                            RecurringRule recurrRule = item.RRule;

                            // One option markup per weekday label, with today's day name selected.
                            // DistinctBy on the markup removes exact duplicate options.
                            var dayListDistinct = DaysOfWeekList()
                                                        .Select(d => new { Day = (d.EqualsInvariant(DateTime.Now.ToString("dddd"))) ?
                                                                                    String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", d, d) :
                                                                                    String.Format("<option value=\"{0}\">{1}</option>", d, d) }).DistinctBy(day => day.Day);

                            // The month options use the invariant month names; the option equal to
                            // the current month's name in the current culture is selected.
                            var monthListDistinct = MonthsList()
                                                        .Select(m => new { Month = (m.EqualsInvariant(DateTime.Now.ToString("MMMM"))) ?
																								String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", m, m) :
																								String.Format("<option value=\"{0}\">{1}</option>", m, m) }).DistinctBy(month => month.Month);

                            // Check if an event is a recurring event
                            eventBuilder.AppendFormat("<div id=\"eventRecurrenceContent\" data-collapsed=\"true\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                            eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.RecurrenceInformation);

                            #region Recurr Once - Daily - Weekly ...
                            eventBuilder.AppendFormat("<div id=\"recurrSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                            eventBuilder.AppendFormat("<select id=\"eventRecurrSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                            // Exactly one frequency option is marked selected, the one matching
                            // the rule's frequency; a rule without a frequency shows Once.
                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.None)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", "Once", GlobalStrings.Once);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Once", GlobalStrings.Once);
                            }

                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Daily)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", "Daily", GlobalStrings.Daily);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Daily", GlobalStrings.Daily);
                            }

                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Weekly)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", "Weekly", GlobalStrings.Weekly);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Weekly", GlobalStrings.Weekly);
                            }

                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Monthly)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", "Monthly", GlobalStrings.Monthly);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Monthly", GlobalStrings.Monthly);
                            }

                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Yearly)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", "Yearly", GlobalStrings.Yearly);
                            }
                            else
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Yearly", GlobalStrings.Yearly);
                            }
                            eventBuilder.AppendFormat("</select>");
                            eventBuilder.AppendFormat("</div>");

                            #endregion
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                            #region Recurrence Info
                            eventBuilder.AppendFormat("<div id=\"recurrConstraintContent\" data-inline=\"false\">");

                            //Daily
                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Daily)
                            {
                                // Detects a Monday-to-Friday rule by comparison. The rule's
                                // description is taken, the five weekdays are set, and the
                                // description is taken again; unchanged text means the rule
                                // already had exactly those days. The original days are then
                                // restored so the rule is left as stored.
                                string description = recurrRule.Describe(DateTime.Today);
                                DayOfWeek[] existingDays = recurrRule.Days;
                                recurrRule.SetDays(new DayOfWeek[] { 
                                                                DayOfWeek.Monday, 
                                                                DayOfWeek.Tuesday,
                                                                DayOfWeek.Wednesday,
                                                                DayOfWeek.Thursday,
                                                                DayOfWeek.Friday
                                                            });
                                bool isAWeekday = false;
                                if (description == recurrRule.Describe(DateTime.Today))
                                {
                                    isAWeekday = true;
                                }
                                recurrRule.Days = existingDays;

                                // Daily Display

                                eventBuilder.AppendFormat("<div id=\"recurrDailyTypeContent\" data-inline=\"false\">");
                                // A weekday-only rule ticks Every weekday. Otherwise Every N days
                                // is ticked with the rule's interval, and "10" only fills the box
                                // while the weekday choice is active.
                                if (!isAWeekday)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEvery\" id=\"checkDailyEvery\" class=\"custom\" checked=\"checked\"/>");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEvery\" id=\"checkDailyEvery\" class=\"custom\" />");
                                }
                                eventBuilder.AppendFormat("<label for=\"checkDailyEvery\">{0}</label>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("<fieldset id=\"DailyOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Days);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");

                                if (!isAWeekday)
                                {
                                    eventBuilder.AppendFormat("<input id=\"DailyRecurrDayConstraint\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.Interval);
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input id=\"DailyRecurrDayConstraint\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");
                                }

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                if (isAWeekday)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEveryWeekday\" id=\"checkDailyEveryWeekday\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEveryWeekday\" id=\"checkDailyEveryWeekday\" class=\"custom\" />");
                                }

                                eventBuilder.AppendFormat("<label for=\"checkDailyEveryWeekday\">{0}</label>", GlobalStrings.EveryWeekday);
                                eventBuilder.AppendFormat("</div>");
                            }
                            else
                            {
                                // Daily Hide
                                eventBuilder.AppendFormat("<div id=\"recurrDailyTypeContent\" data-inline=\"false\">");
                                // The daily panel is still rendered with defaults when the rule is
                                // not daily, so every frequency has its full set of inputs on the
                                // page.
                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEvery\" id=\"checkDailyEvery\" class=\"custom\" checked=\"checked\" />");
                                eventBuilder.AppendFormat("<label for=\"checkDailyEvery\">{0}</label>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("<fieldset id=\"DailyOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Days);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<input id=\"DailyRecurrDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEveryWeekday\" id=\"checkDailyEveryWeekday\" class=\"custom\" />");
                                eventBuilder.AppendFormat("<label for=\"checkDailyEveryWeekday\">{0}</label>", GlobalStrings.EveryWeekday);
                                eventBuilder.AppendFormat("</div>");
                            }

                            //Weekly
                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Weekly)
                            {
                                eventBuilder.AppendFormat("<div id=\"recurrWeeklyTypeContent\" data-inline=\"false\">");
                                eventBuilder.AppendFormat("<fieldset id=\"WeeklyOccurrContent\" class=\"ui-grid-b\">");
                                eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                                // The week interval comes from the rule. The same interval value
                                // is also written into the hidden weekly panel below for other
                                // frequencies.
                                eventBuilder.AppendFormat("<input id=\"WeeklyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.Interval);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Weeks);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");
                                // Display day's of week selected

                                // Multiple choices
                                eventBuilder.AppendFormat("<div id=\"weeklySelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"weeklyDayOfWeekSelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                                var weeklyDays = DaysOfWeekList();
                                for (int i = 0; i < weeklyDays.Count; i++)
                                {
                                    // Day labels are parsed as DayOfWeek names, so DaysOfWeekList
                                    // must yield the enum's member names for this to succeed.
                                    DayOfWeek buff = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), weeklyDays[i]);
                                    // Options for days contained in the rule's Days are marked
                                    // selected, which allows several selected weekdays.
                                    if (recurrRule.Days.Contains(buff))
                                    {
                                        eventBuilder.AppendFormat(String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", weeklyDays[i], weeklyDays[i]));
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat(String.Format("<option value=\"{0}\">{1}</option>", weeklyDays[i], weeklyDays[i]));
                                    }
                                }
                                eventBuilder.AppendFormat("</select>");

                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</div>");

                            }
                            else
                            {
                                // Weekly Area Hidden
                                eventBuilder.AppendFormat("<div id=\"recurrWeeklyTypeContent\" data-inline=\"false\">");
                                eventBuilder.AppendFormat("<fieldset id=\"WeeklyOccurrContent\" class=\"ui-grid-b\">");
                                eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                                eventBuilder.AppendFormat("<input id=\"WeeklyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.Interval);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-c\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Weeks);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<div id=\"weeklySelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"weeklyDayOfWeekSelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                // p.Day is a string, so the inner Each walks its characters in
                                // order and appends them one by one, which writes the whole option
                                // markup.
                                dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</div>");
                            }

                            // Monthly
                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Monthly)
                            {
                                bool dayOfMonthChecked = false;
                                // A single day-of-month value means the specified-day form;
                                // anything else is read as an nth-weekday rule from XthDays[0].
                                if (recurrRule.MonthDays != null)
                                {
                                    if (recurrRule.MonthDays.Length == 1)
                                    {
                                        dayOfMonthChecked = true;
                                    }
                                }
                                eventBuilder.AppendFormat("<div id=\"recurrMonthlyTypeContent\" data-inline=\"false\">");
                                eventBuilder.AppendFormat("<fieldset class=\"ui-grid-b\">");
                                eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                                eventBuilder.AppendFormat("<input id=\"MonthlyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.Interval);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-c\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Months);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                if (dayOfMonthChecked)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyDayEvery\" id=\"checkMonthlyDayEvery\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyDayEvery\" id=\"checkMonthlyDayEvery\" class=\"custom\" />");
                                }

                                eventBuilder.AppendFormat("<label for=\"checkMonthlyDayEvery\">{0}</label>", GlobalStrings.SpecifiedDay);

                                eventBuilder.AppendFormat("<fieldset id=\"MonthlyOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                if (dayOfMonthChecked)
                                    eventBuilder.AppendFormat("<input id=\"MonthlyDateRecurrConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.MonthDays[0]);
                                else
                                    eventBuilder.AppendFormat("<input id=\"MonthlyDateRecurrConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                if (!dayOfMonthChecked)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyThe\" id=\"checkMonthlyThe\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyThe\" id=\"checkMonthlyThe\" class=\"custom\" />");
                                }
                                eventBuilder.AppendFormat("<label for=\"checkMonthlyThe\">{0}</label>", GlobalStrings.The);

                                eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                                eventBuilder.AppendFormat("<div id=\"monlthyDayTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"monthlyDayTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                if (!dayOfMonthChecked)
                                {
                                    // -1, the last such weekday, is mapped to 5, mirroring the
                                    // save path's mapping of position 4 to -1. Ordinals 1 to 4
                                    // select the matching option.
                                    int ordinalNumber = recurrRule.XthDays[0].Occurence;
                                    if (ordinalNumber == -1) ordinalNumber = 5;
                                    if (ordinalNumber == 1)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    }

                                    if (ordinalNumber == 2)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);

                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                    }

                                    if (ordinalNumber == 3)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);

                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                    }

                                    if (ordinalNumber == 4)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);

                                    }
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div id=\"monlthyDayWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"monthlyDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                                if (!dayOfMonthChecked)
                                {
                                    var monthlyDays = DaysOfWeekList();
                                    for (int i = 0; i < monthlyDays.Count; i++)
                                    {
                                        DayOfWeek buff = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), monthlyDays[i]);
                                        // The weekday option equal to the rule's XthDays[0] day is
                                        // marked selected.
                                        if (recurrRule.XthDays[0].Day == buff)
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", monthlyDays[i], monthlyDays[i]));
                                        }
                                        else
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option value=\"{0}\">{1}</option>", monthlyDays[i], monthlyDays[i]));
                                        }
                                    }
                                }
                                else
                                {
                                    dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");
                                eventBuilder.AppendFormat("</div>");
                            }
                            else
                            {
                                // Monthly Area Hidden
                                eventBuilder.AppendFormat("<div id=\"recurrMonthlyTypeContent\" data-inline=\"false\">");
                                eventBuilder.AppendFormat("<fieldset class=\"ui-grid-b\">");
                                eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                                eventBuilder.AppendFormat("<input id=\"MonthlyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", 1);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-c\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Months);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyDayEvery\" id=\"checkMonthlyDayEvery\" class=\"custom\" checked=\"checked\" />");
                                eventBuilder.AppendFormat("<label for=\"checkMonthlyDayEvery\">{0}</label>", GlobalStrings.SpecifiedDay);

                                eventBuilder.AppendFormat("<fieldset id=\"MonthlyOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                eventBuilder.AppendFormat("<input id=\"MonthlyDateRecurrConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyThe\" id=\"checkMonthlyThe\" class=\"custom\" />");
                                eventBuilder.AppendFormat("<label for=\"checkMonthlyThe\">{0}</label>", GlobalStrings.The);

                                eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                                eventBuilder.AppendFormat("<div id=\"monlthyDayTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"monthlyDayTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div id=\"monlthyDayWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"monthlyDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");
                                eventBuilder.AppendFormat("</div>");
                            }

                            // Yearly
                            if (recurrRule.Frequency == RecurringRule.FrequencyTypes.Yearly)
                            {
                                // Yearly uses the same single-MonthDays test as monthly to choose
                                // between the month-and-day form and the nth-weekday form.
                                bool dayOfYearChecked = false;
                                if (recurrRule.MonthDays != null)
                                {
                                    if (recurrRule.MonthDays.Length == 1)
                                    {
                                        dayOfYearChecked = true;
                                    }
                                }

                                eventBuilder.AppendFormat("<div id=\"recurrYearlyTypeContent\" data-inline=\"false\">");
                                if (dayOfYearChecked)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyEvery\" id=\"checkYearlyEvery\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyEvery\" id=\"checkYearlyEvery\" class=\"custom\" />");
                                }
                                eventBuilder.AppendFormat("<label for=\"checkYearlyEvery\">{0}</label>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("<div id=\"yearlyEveryMonthContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyEveryMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                                if (dayOfYearChecked)
                                {
                                    for (int i = 1; i < 13; i++)
                                    {
                                        // Month names here come from the current culture, numbered
                                        // 1 to 12 as in the rule's Months.
                                        string monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                                        if (recurrRule.Months.Contains(i))
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", monthName, monthName));
                                        }
                                        else
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option value=\"{0}\">{1}</option>", monthName, monthName));
                                        }
                                    }
                                }
                                else
                                {
                                    monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<fieldset id=\"yearlyEveryDayContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                if (dayOfYearChecked)
                                    eventBuilder.AppendFormat("<input id=\"yearlyEveryDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.MonthDays[0]);
                                else
                                    eventBuilder.AppendFormat("<input id=\"yearlyEveryDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                if (!dayOfYearChecked)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyThe\" id=\"checkYearlyThe\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyThe\" id=\"checkYearlyThe\" class=\"custom\" />");
                                }
                                eventBuilder.AppendFormat("<label for=\"checkYearlyThe\">{0}</label>", GlobalStrings.The);

                                eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                                eventBuilder.AppendFormat("<div id=\"yearlyTheTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                if (!dayOfYearChecked)
                                {
                                    int ordinalNumber = recurrRule.XthDays[0].Occurence;
                                    if (ordinalNumber == -1) ordinalNumber = 5;
                                    if (ordinalNumber == 1)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    }

                                    if (ordinalNumber == 2)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                    }

                                    if (ordinalNumber == 3)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                    }

                                    if (ordinalNumber == 4)
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                    }
                                    else
                                    {
                                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                    }

                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                }

                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div id=\"yearlyTheDayOfWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                if (!dayOfYearChecked)
                                {
                                    var yearlyDays = DaysOfWeekList();
                                    for (int i = 0; i < yearlyDays.Count; i++)
                                    {
                                        DayOfWeek buff = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), yearlyDays[i]);
                                        if (recurrRule.XthDays[0].Day == buff)
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", yearlyDays[i], yearlyDays[i]));
                                        }
                                        else
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option value=\"{0}\">{1}</option>", yearlyDays[i], yearlyDays[i]));
                                        }
                                    }

                                }
                                else
                                {
                                    dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div id=\"yearlyTheMonthSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                if (!dayOfYearChecked)
                                {
                                    for (int i = 1; i < 13; i++)
                                    {
                                        string monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                                        if (recurrRule.Months.Contains(i))
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", monthName, monthName));
                                        }
                                        else
                                        {
                                            eventBuilder.AppendFormat(String.Format("<option value=\"{0}\">{1}</option>", monthName, monthName));
                                        }
                                    }
                                }
                                else
                                {
                                    monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                }
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");
                                eventBuilder.AppendFormat("</div>");
                            }
                            else
                            {
                                // Yearly Area Hidden : dayOfYearChecked == false;
                                eventBuilder.AppendFormat("<div id=\"recurrYearlyTypeContent\" data-inline=\"false\">");
                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyEvery\" id=\"checkYearlyEvery\" class=\"custom\" checked=\"checked\" />");
                                eventBuilder.AppendFormat("<label for=\"checkYearlyEvery\">{0}</label>", GlobalStrings.Every);

                                eventBuilder.AppendFormat("<div id=\"yearlyEveryMonthContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyEveryMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<fieldset id=\"yearlyEveryDayContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                                eventBuilder.AppendFormat("<input id=\"yearlyEveryDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyThe\" id=\"checkYearlyThe\" class=\"custom\" />");
                                eventBuilder.AppendFormat("<label for=\"checkYearlyThe\">{0}</label>", GlobalStrings.The);

                                eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                                eventBuilder.AppendFormat("<div id=\"yearlyTheTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                                eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div id=\"yearlyTheDayOfWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div id=\"yearlyTheMonthSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                                eventBuilder.AppendFormat("<select id=\"yearlyTheMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                                monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                                eventBuilder.AppendFormat("</select>");
                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("</fieldset>");
                                eventBuilder.AppendFormat("</div>");
                            }
                            eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                            eventBuilder.AppendFormat("</div>");
                            #endregion
                            #region End Recurring Date
                            if (recurrRule.Frequency != RecurringRule.FrequencyTypes.None)
                            {
                                eventBuilder.AppendFormat("<div id=\"recurrEndContent\" data-inline=\"false\">");
                                // The end choice is read back from the rule: COUNT above zero
                                // means End after; otherwise an UNTIL later than MinValue means
                                // End by; neither means Forever.
                                bool endAfterLimit = false;
                                bool endBy = false;

                                if (recurrRule.Count > 0)
                                {
                                    endAfterLimit = true;
                                }
                                else if (recurrRule.Until > DateTime.MinValue)
                                {
                                    endBy = true;
                                }

                                if (!endAfterLimit && !endBy)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkForever\" id=\"checkForever\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkForever\" id=\"checkForever\" class=\"custom\"/>");
                                }

                                eventBuilder.AppendFormat("<label for=\"checkForever\">{0}</label>", GlobalStrings.Forever);

                                if (endAfterLimit)
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndAfter\" id=\"checkEndAfter\" class=\"custom\" checked=\"checked\" />");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndAfter\" id=\"checkEndAfter\" class=\"custom\" />");
                                }

                                eventBuilder.AppendFormat("<label for=\"checkEndAfter\">{0}</label>", GlobalStrings.EndAfter);

                                eventBuilder.AppendFormat("<fieldset id=\"endAfterOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Occurrences);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                                if (endAfterLimit)
                                {
                                    // The stored COUNT fills the occurrences box when End after is
                                    // the active choice.
                                    eventBuilder.AppendFormat("<input id=\"RecurrEndAfterConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", recurrRule.Count);
                                }
                                else
                                {
                                    // Defaults when the matching end choice is not active: 10
                                    // occurrences and a date one year from today.
                                    eventBuilder.AppendFormat("<input id=\"RecurrEndAfterConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");
                                }
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                                if (endBy)
                                {

                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndBy\" id=\"checkEndBy\" class=\"custom\" checked=\"checked\"/>");
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndBy\" id=\"checkEndBy\" class=\"custom\" />");
                                }

                                eventBuilder.AppendFormat("<label for=\"checkEndBy\">{0}</label>", GlobalStrings.EndBy);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                                stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                                if (endBy)
                                {
                                    // Only the date part of UNTIL is shown, as yyyy-MM-dd.
                                    eventBuilder.AppendFormat("<input id=\"RecurrEndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-theme=\"d\" data-options={0} value=\"{1}\"/>", stringBuilder, recurrRule.Until.Date.ToString("yyyy-MM-dd"));
                                }
                                else
                                {
                                    eventBuilder.AppendFormat("<input id=\"RecurrEndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-theme=\"d\" data-options={0} value=\"{1}\"/>", stringBuilder, DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"));
                                }
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("</div>");
                            }
                            else
                            {
                                // End by date for non recurring events.
                                eventBuilder.AppendFormat("<div id=\"recurrEndContent\" data-inline=\"false\" class=\"ui-disabled\">");
                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkForever\" id=\"checkForever\" class=\"custom\" checked=\"checked\" />");
                                eventBuilder.AppendFormat("<label for=\"checkForever\">{0}</label>", GlobalStrings.Forever);
                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndAfter\" id=\"checkEndAfter\" class=\"custom\" />");
                                eventBuilder.AppendFormat("<label for=\"checkEndAfter\">{0}</label>", GlobalStrings.EndAfter);

                                eventBuilder.AppendFormat("<fieldset id=\"endAfterOccurrContent\" class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Occurrences);

                                eventBuilder.AppendFormat("</div>");
                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                                eventBuilder.AppendFormat("<input id=\"RecurrEndAfterConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                                eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                                eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndBy\" id=\"checkEndBy\" class=\"custom\" />");
                                eventBuilder.AppendFormat("<label for=\"checkEndBy\">{0}</label>", GlobalStrings.EndBy);
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                                stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                                eventBuilder.AppendFormat("<input id=\"RecurrEndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-theme=\"d\" data-options={0} value=\"{1}\"/>", stringBuilder, DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"));
                                eventBuilder.AppendFormat("</div>");

                                eventBuilder.AppendFormat("</fieldset>");

                                eventBuilder.AppendFormat("</div>");
                            }
                            #endregion

                            // Closes the collapsible recurrence section opened above.
                            eventBuilder.AppendFormat("</div>");
                        }
                    }
                }
                else
                {
                    // Appointment defaults

                    // Check if the event derives from a shared calendar
                    info.ResourceOwner = Global.CurrentUser.EmailAddress;
                    // A new event targets a shared calendar only when shared=true and an ownerId
                    // are both given; otherwise it goes to the user's own calendar with the user's
                    // address as owner.
                    if (Shared && OwnerId.HasValue())
                    {
                        AddedToFolder = false;
                        // Navigation tokens for new events start with SharedEvents or MyEvents,
                        // unlike the edit tokens, which start with the owner or the guid.
                        this.NavHistory.Value = "SharedEvents" + "," + OwnerId + "," + CalID;
                        info.ResourceOwner = OwnerId + "@" + Global.CurrentUser.Domain;
                        info.IsShared = true;
                    }
                    else
                    {
                        this.NavHistory.Value = "MyEvents" + "," + CalID;
                    }

                    // No Guid is set here, so SaveEvent treats the posted parameters as a new
                    // event.
                    string encodedEventData = jss.Serialize(info);
                    this.EventParameters.Value = encodedEventData;

                    #region Append Subject
                    // Column Variable Assignments
                    string stringBuilder = "";
                    eventBuilder.AppendFormat("<li>");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                    eventBuilder.AppendFormat("<input id=\"eventSummary\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\"/>");
                    eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    #endregion

                    #region Append Attendees

                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Attendees);
                    eventBuilder.AppendFormat("<input id=\"eventAttendees\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\"/>");
                    eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    #endregion

                    #region Append Location

                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EventInput_Location);
                    eventBuilder.AppendFormat("<input id=\"eventLocation\" type=\"text\" placeholder=\"\" data-position=\"inline\" class=\"ui-li-inline-input-adjust\"/>");
                    eventBuilder.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    #endregion

                    #region Append Option Switches

                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                    #region Notification
                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    // The notification address defaults to the signed-in user, even on a shared
                    // calendar.
                    eventBuilder.AppendFormat("<input id=\"eventNotify\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", Global.CurrentUser.EmailAddress);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    eventBuilder.AppendFormat("<div class=\"slider-container\">");
                    eventBuilder.AppendFormat("<select id=\"sliderNotify\" data-role=\"slider\" class=\"ui-slider-switch\">");

                    eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.DoNotNotify);
                    eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Notify);

                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    #endregion

                    eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");

                    #region Status

                    eventBuilder.AppendFormat("<div id=\"statusContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"eventStatusSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    // No status option is marked, so the first one, Busy, is shown by default.
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", Transparencies.Opaque, GlobalStrings.Busy);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", Transparencies.Transparent, GlobalStrings.Free);
                    eventBuilder.AppendFormat("</select>");
                    #endregion

                    #region Reminder

                    eventBuilder.AppendFormat("<div id=\"reminderContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"eventReminderSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                    // Reminder options are listed in table order with none marked, so the first
                    // entry, no reminder, is shown by default.
                    foreach (String reminder in RemindersList())
                    {
                        eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                    }
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");

                    #endregion

                    #region Category
                    string[] allowedCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    // The category picker appears only for the user's own calendar, listing all
                    // allowed categories unselected.
                    if (AddedToFolder)
                    {
                        eventBuilder.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                        eventBuilder.AppendFormat("<select id=\"eventCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                        eventBuilder.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);
                        if (allowedCategories.Length > 0)
                        {
                            foreach (string buffCategory in allowedCategories)
                            {
                                eventBuilder.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(buffCategory));
                            }
                        }
                        eventBuilder.AppendFormat("</select>");
                        eventBuilder.AppendFormat("</div>");
                    }
                    #endregion

                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    #endregion

                    #region Date Parameters
                    int sYear = DateTime.Now.Year;
                    int sMonth = DateTime.Now.Month;
                    int sDay = DateTime.Now.Day;

                    // Default times are 09:00 to 10:00 on today's server date.
                    DateTime timeStart = new DateTime(sYear, sMonth, sDay, 09, 00, 00);

                    #region StartDate
                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartDate);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    eventBuilder.AppendFormat("<input id=\"StartDatePicker\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>", stringBuilder, DateTime.Now.ToString("yyyy-MM-dd"));

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    #endregion
                    #region StartTime
                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartTime);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    stringBuilder = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                    eventBuilder.AppendFormat("<input id=\"StartTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />", stringBuilder, timeStart.ToString("hh:mm tt"));

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    #endregion
                    #region EndDate
                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTime);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    eventBuilder.AppendFormat("<input id=\"EndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>", stringBuilder, DateTime.Now.ToString("yyyy-MM-dd"));

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    #endregion
                    #region EndTime
                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTimeDuration);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    stringBuilder = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                    // The end time is the start plus one hour.
                    eventBuilder.AppendFormat("<input id=\"EndTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />", stringBuilder, timeStart.AddHours(1).ToString("hh:mm tt"));

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    #endregion

                    #region All Day

                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.AllDay);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    eventBuilder.AppendFormat("<div class=\"slider-container\">");
                    eventBuilder.AppendFormat("<select id=\"sliderAllDay\" data-role=\"slider\" class=\"ui-slider-switch\">");
                    eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.No);
                    eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Yes);
                    eventBuilder.AppendFormat("</select>");

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    #endregion
                    #region Private

                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.PrivateEvent);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    eventBuilder.AppendFormat("<div class=\"slider-container\">");
                    eventBuilder.AppendFormat("<select id=\"sliderPrivateEvent\" data-role=\"slider\" class=\"ui-slider-switch\">");
                    eventBuilder.AppendFormat("<option value=\"false\" selected=\"selected\">{0}</option>", GlobalStrings.No);
                    eventBuilder.AppendFormat("<option value=\"true\">{0}</option>", GlobalStrings.Yes);
                    eventBuilder.AppendFormat("</select>");

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    #endregion

                    #endregion

                    #region Description

                    eventBuilder.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("<textarea id=\"eventDescription\" class=\"compose-input-adjust-textarea\"></textarea>");
                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    eventBuilder.AppendFormat("</li>");
                    eventBuilder.AppendFormat("</ul>");

                    #endregion

                    #region Append Recurring
                    var dayListDistinct = DaysOfWeekList()
                                               .Select(d => new { Day = (d.EqualsInvariant(DateTime.Now.ToString("dddd"))) ?
                                                                           String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", d, d) :
                                                                           String.Format("<option value=\"{0}\">{1}</option>", d, d) }).DistinctBy(day => day.Day);

                    var monthListDistinct = MonthsList()
                                                .Select(m => new { Month = (m.EqualsInvariant(DateTime.Now.ToString("MMMM"))) ?
																								String.Format("<option selected=\"selected\" value=\"{0}\">{1}</option>", m, m) :
																								String.Format("<option value=\"{0}\">{1}</option>", m, m) }).DistinctBy(month => month.Month);

                    eventBuilder.AppendFormat("<div id=\"eventRecurrenceContent\" data-collapsed=\"true\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                    eventBuilder.AppendFormat("<h3>{0}</h3>", GlobalStrings.RecurrenceInformation);

                    #region Recurr Once - Daily - Weekly ...
                    eventBuilder.AppendFormat("<div id=\"recurrSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"eventRecurrSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    //RecurringRule.FrequencyTypes.None
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Once", GlobalStrings.Once);
                    //RecurringRule.FrequencyTypes.Daily
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Daily", GlobalStrings.Daily);
                    //RecurringRule.FrequencyTypes.Weekly
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Weekly", GlobalStrings.Weekly);
                    //RecurringRule.FrequencyTypes.Monthly
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Monthly", GlobalStrings.Monthly);
                    //RecurringRule.FrequencyTypes.Yearly
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", "Yearly", GlobalStrings.Yearly);

                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");

                    #endregion

                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    #region Recurrence Info
                    eventBuilder.AppendFormat("<div id=\"recurrConstraintContent\" data-inline=\"false\">");

                    #region Recurrent Daily Area
                    //Daily
                    eventBuilder.AppendFormat("<div id=\"recurrDailyTypeContent\" data-inline=\"false\">");
                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEvery\" id=\"checkDailyEvery\" class=\"custom\" checked=\"checked\" />");
                    eventBuilder.AppendFormat("<label for=\"checkDailyEvery\">{0}</label>", GlobalStrings.Every);

                    eventBuilder.AppendFormat("<fieldset id=\"DailyOccurrContent\" class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust \">");

                    // "10" is a default interval for the daily panel; Every N days is ticked by
                    // default.
                    eventBuilder.AppendFormat("<input id=\"DailyRecurrDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Days);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkDailyEveryWeekday\" id=\"checkDailyEveryWeekday\" class=\"custom\" />");
                    eventBuilder.AppendFormat("<label for=\"checkDailyEveryWeekday\">{0}</label>", GlobalStrings.EveryWeekday);
                    eventBuilder.AppendFormat("</div>");
                    #endregion

                    #region Recurrent Weekly Area

                    eventBuilder.AppendFormat("<div id=\"recurrWeeklyTypeContent\" data-inline=\"false\">");
                    eventBuilder.AppendFormat("<fieldset id=\"WeeklyOccurrContent\" class=\"ui-grid-b\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                    // Weekly and monthly intervals default to 1.
                    eventBuilder.AppendFormat("<input id=\"WeeklyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" value=\"{0}\"/>", 1);
                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("<div class=\"ui-block-c\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Weeks);
                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("</fieldset>");
                    // Multiple choices
                    eventBuilder.AppendFormat("<div id=\"weeklySelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"weeklyDayOfWeekSelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                    eventBuilder.AppendFormat("</select>");

                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("</div>");

                    #endregion

                    #region Recurrent Monthly Area

                    eventBuilder.AppendFormat("<div id=\"recurrMonthlyTypeContent\" data-inline=\"false\">");
                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-b\">");
                    eventBuilder.AppendFormat("<div class=\"ui-block-a\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Every);

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b\">");
                    eventBuilder.AppendFormat("<input id=\"MonthlyRecurrConstraint\" type=\"text\" style=\"text-align:right;\" value=\"{0}\"/>", 1);
                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("<div class=\"ui-block-c\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\" style=\"text-align:right;\">{0}</h3>", GlobalStrings.Months);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyDayEvery\" id=\"checkMonthlyDayEvery\" class=\"custom\" checked=\"checked\" />");
                    eventBuilder.AppendFormat("<label for=\"checkMonthlyDayEvery\">{0}</label>", GlobalStrings.SpecifiedDay);

                    eventBuilder.AppendFormat("<fieldset id=\"MonthlyOccurrContent\" class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                    // The day-of-month boxes default to today's day of the month.
                    eventBuilder.AppendFormat("<input id=\"MonthlyDateRecurrConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkMonthlyThe\" id=\"checkMonthlyThe\" class=\"custom\" />");
                    eventBuilder.AppendFormat("<label for=\"checkMonthlyThe\">{0}</label>", GlobalStrings.The);

                    eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                    eventBuilder.AppendFormat("<div id=\"monlthyDayTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"monthlyDayTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");


                    eventBuilder.AppendFormat("<option value=\"{0}\" selected=\"selected\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);


                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div id=\"monlthyDayWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"monthlyDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("</div>");
                    #endregion

                    #region Recurrent Yearly Area

                    eventBuilder.AppendFormat("<div id=\"recurrYearlyTypeContent\" data-inline=\"false\">");
                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyEvery\" id=\"checkYearlyEvery\" class=\"custom\" checked=\"checked\" />");
                    eventBuilder.AppendFormat("<label for=\"checkYearlyEvery\">{0}</label>", GlobalStrings.Every);

                    eventBuilder.AppendFormat("<div id=\"yearlyEveryMonthContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"yearlyEveryMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("<fieldset id=\"yearlyEveryDayContent\" class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-input-adjust\">");
                    eventBuilder.AppendFormat("<input id=\"yearlyEveryDayConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", DateTime.Now.Day);

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Day);
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkYearlyThe\" id=\"checkYearlyThe\" class=\"custom\" />");
                    eventBuilder.AppendFormat("<label for=\"checkYearlyThe\">{0}</label>", GlobalStrings.The);

                    eventBuilder.AppendFormat("<fieldset data-role=\"controlgroup\">");
                    eventBuilder.AppendFormat("<div id=\"yearlyTheTypeSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"yearlyTheTypeWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.First, GlobalStrings.First);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Second, GlobalStrings.Second);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Third, GlobalStrings.Third);
                    eventBuilder.AppendFormat("<option value=\"{0}\">{1}</option>", GlobalStrings.Fourth, GlobalStrings.Fourth);
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div id=\"yearlyTheDayOfWeekSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"yearlyTheDayOfWeekSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    dayListDistinct.Each(p => p.Day.Each(q => eventBuilder.AppendFormat(q.ToString())));
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div id=\"yearlyTheMonthSelectContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    eventBuilder.AppendFormat("<select id=\"yearlyTheMonthSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    monthListDistinct.Each(p => p.Month.Each(q => eventBuilder.AppendFormat(q.ToString())));
                    eventBuilder.AppendFormat("</select>");
                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("</div>");
                    #endregion

                    eventBuilder.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    eventBuilder.AppendFormat("</div>");
                    #endregion

                    #region End Recurring Date

                    eventBuilder.AppendFormat("<div id=\"recurrEndContent\" data-inline=\"false\">");

                    // By Default we have an infinite recurrence
                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkForever\" id=\"checkForever\" class=\"custom\" checked=\"checked\" />");
                    // Forever is ticked by default, with 10 occurrences and a date one year ahead
                    // ready for the other two choices.
                    eventBuilder.AppendFormat("<label for=\"checkForever\">{0}</label>", GlobalStrings.Forever);
                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndAfter\" id=\"checkEndAfter\" class=\"custom\" />");
                    eventBuilder.AppendFormat("<label for=\"checkEndAfter\">{0}</label>", GlobalStrings.EndAfter);

                    eventBuilder.AppendFormat("<fieldset id=\"endAfterOccurrContent\" class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<h3 class=\"inline-header-grid-adjust\">{0}</h3>", GlobalStrings.Occurrences);

                    eventBuilder.AppendFormat("</div>");
                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");

                    eventBuilder.AppendFormat("<input id=\"RecurrEndAfterConstraint\" type=\"text\" data-position=\"inline\" class=\"ui-li-grid-input-adjust\" value=\"{0}\"/>", "10");

                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("</fieldset>");

                    eventBuilder.AppendFormat("<fieldset class=\"ui-grid-a\">");

                    eventBuilder.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    eventBuilder.AppendFormat("<input type=\"checkbox\" name=\"checkEndBy\" id=\"checkEndBy\" class=\"custom\" />");
                    eventBuilder.AppendFormat("<label for=\"checkEndBy\">{0}</label>", GlobalStrings.EndBy);

                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    stringBuilder = "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    eventBuilder.AppendFormat("<input id=\"RecurrEndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-theme=\"d\" data-options={0} value=\"{1}\"/>", stringBuilder, DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"));

                    eventBuilder.AppendFormat("</div>");

                    eventBuilder.AppendFormat("</fieldset>");
                    eventBuilder.AppendFormat("</div>");
                    #endregion

                    eventBuilder.AppendFormat("</div>");
                    #endregion
                }
            }
            catch
            {
                // On any exception the list is closed, and the markup built up to that point is
                // still written out below.
                eventBuilder.AppendFormat("</ul>");
            }
            // A single assignment puts the whole form into the literal, which renders it without
            // HTML encoding.
            ltrlEvent.Text = eventBuilder.ToString();
        }

        /// <summary />
        private bool IsAllDayEvent(DateTime start, DateTime end)
        {
            // True only when the two values fall on different dates and both sit exactly at
            // midnight. Monday 00:00 to Tuesday 00:00 gives true; two midnights on the same date,
            // or any time of day other than 00:00, give false.
            TimeSpan totalSpan = new TimeSpan(0, 0, 0);
            if (start.Date != end.Date && start.TimeOfDay == totalSpan && end.TimeOfDay == totalSpan)
                return true;
            return false;
        }

        /// <summary />
        private List<string> DaysOfWeekList()
        {
            // The seven localized weekday labels, Monday first. SetupEvent parses them back with
            // Enum.Parse into DayOfWeek, so their text must match the enum names.
            return new List<string>() {
										GlobalStrings.Monday,
										GlobalStrings.Tuesday,
										GlobalStrings.Wednesday,
										GlobalStrings.Thursday,
										GlobalStrings.Friday,
										GlobalStrings.Saturday,
										GlobalStrings.Sunday
								    };
        }

        /// <summary />
        private List<string> MonthsList()
        {
            var months = new List<string>();
            // InvariantInfo.MonthNames holds thirteen entries, January to December plus an empty
            // thirteenth, and all of them are copied into the list.
            months.AddRange(DateTimeFormatInfo.InvariantInfo.MonthNames);
            return months;
        }

        /// <summary />
        private T[] ConcatArrays<T>(params T[][] list)
        {
            // The result is sized to the total length, and each array is copied in at a running
            // offset: arrays of lengths 2 and 3 fill positions 0–1 and 2–4.
            T[] result = new T[list.Sum(a => a.Length)];
            int offset = 0;
            for (int x = 0; x < list.Length; x++)
            {
                list[x].CopyTo(result, offset);
                offset += list[x].Length;
            }
            return result;
        }
        /// <summary />
        private string[] RemindersList()
        {
            // The labels are built from localized format strings. Position i pairs with entry i of
            // the lead-time tables in SaveEvent and SetupEvent, so index 5 is one hour and index
            // 22 is two weeks; both tables hold the same 23 entries.
            string hourString = GlobalStrings.HourFormatString;
            string hoursString = GlobalStrings.HoursFormatString;
            string minutesString = GlobalStrings.MinutesFormatString;
            string daysString = GlobalStrings.DaysFormatString;
            string weekString = GlobalStrings.WeekFormatString;
            string weeksString = GlobalStrings.WeeksFormatString;

            return new string[] { /* Corresponds to converter on JS side. DO NOT CHANGE */
				GlobalStrings.NoReminder,
				String.Format(minutesString, 5),
				String.Format(minutesString, 10),
				String.Format(minutesString, 15),
				String.Format(minutesString, 30),
				String.Format(hourString, 1),
				String.Format(hoursString, 2),
				String.Format(hoursString, 3),
				String.Format(hoursString, 4),
				String.Format(hoursString, 5),
				String.Format(hoursString, 6),
				String.Format(hoursString, 7),
				String.Format(hoursString, 8),
				String.Format(hoursString, 9),
				String.Format(hoursString, 10),
				String.Format(hoursString, 11),
				String.Format(hoursString, 12),
				String.Format(hoursString, 24),
				String.Format(daysString, 2),
				String.Format(daysString, 3),
				String.Format(daysString, 4),
				String.Format(weekString, 1),
				String.Format(weeksString, 2) 
/* Corresponds to converter on JS side. DO NOT CHANGE */
			};
        }
        #endregion
    }
}
