/*
 * Drives the calendar page: it keeps the view mode, focused date, filters and the on/off state of
 * every calendar, task and room source in one CalendarState held in ViewState, and gives that same
 * object to the four calendar controls on every request. Page_Load builds the source menus from
 * the user's mail settings and share connectors. Postback handlers change that state or edit
 * events and tasks through RemoteWrapper. OnPreRender then turns the final state into the visible
 * control, navigation text and checked menu items. Context menu actions accept, decline, move or
 * delete items after checking that the current user owns them or holds a Full share.
 */
namespace RenbeRix.Main {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml.Linq;

    using ZallaLio.Config;
    using ZallaLio.Config.Calendaring;
    using EvbeDex.Standards.Calendaring;
    using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
    using MenuClickedEventArgs = EvbeDex.Web.WebControls.MenuClickedEventArgs;
    using ZallaLio.Config.Sharing;
    using ZallaLio.Config.Tasks;
    using ZallaLio.RemoteInterface;
    using ZallaLio.RemoteInterface.DataClasses;
    using ZallaLio.RemoteInterface.Sharing;

    using EvbeDex.Common.MIME;
    using EvbeDex.Common.Utilities;
    using EvbeDex.HyperControls;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using EvbeDex.Web.HttpHandlers;
    using EvbeDex.Web.WebControls;

    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Calendar;
    using RenbeRix.HelperClasses.Messages;
    using RenbeRix.HelperClasses.Users;
    using RenbeRix.HelperClasses.Weather;
    using RenbeRix.UserControls;
    using RenbeRix.UserControls.Calendar;
    using RenbeRix.Components;
    using EvbeDex.Common.XSS;
    using EvbeDex.Common.Text;
    using EvbeDex.Common.Utilities;

    using _ = RenbeRix.HelperClasses.Strings;
    using MenuItem = EvbeDex.Web.WebControls.MenuItem;

    /// <summary>
    /// The _ frm calendar
    /// </summary>
    public class frmCalendar : CustomPage {
        protected UpdatePanel UpdatePanel2;
        protected MenuBar menuCalendarSourceTitle;
        protected MenuItem menuCalendarSource;
        protected MenuItem menuTaskSource;
        protected MenuItem menuRoomSource;
        /// <summary>
        /// Holds the destination of a move as "user|calendar". MoveEvent and calAll.MoveEvents read
        /// it, and MoveEvent ignores a value that has no '|'.
        /// </summary>
        protected HiddenField hfSelectedCalendar;
        protected MenuBar menuCalendar;
        protected MenuItem btnNewCalendarEvent;
        protected MenuItem gridButton;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnMove;
        protected MenuItem menuCalendarActions;
        protected MenuItem menuAddToOutlook;
        protected MenuItem menuCalDAVUrl;
        protected MenuItem menuImportICS;
        protected MenuItem menuExportICS;
        protected MenuItem menuCalView;
        protected MenuItem menuCalFilter;
        protected MenuItem menuCalFilterCategory;
        protected MenuItem menuCalFilterRecurring;
        protected MenuItem menuCalFilterAllDay;
        protected MenuItem menuSep2;
        protected MenuItem menuCalFilterClear;
        protected MenuItem HyperMenuItem2;
        protected MenuItem menuColumns;
        protected MenuItem menuOverlay;
        protected MenuItem btnPrint;
        protected MenuBar menuContextAddHolder;
        protected MenuItem menuNew2;
        protected MenuBar menuContextHolder;
        protected MenuItem menuAccept;
        protected MenuItem menuDecline;
        protected MenuItem menuEdit;
        protected MenuItem menuView;
        protected MenuItem menuDelete;
        protected MenuItem menuDeleteInstance;
        protected MenuItem menuMove;
        protected MenuContext contextCalendar;
        protected MenuContext contextCalendarAdd;
        protected SearchBar searchBar;
        /// <summary>
        /// Category filter posted from the client. lnkUpdate_Click copies it into the state, and
        /// the "clear" menu command empties it.
        /// </summary>
        protected HiddenField hfCatFilter;
        protected UpdatePanel UpdatePanel1;
        protected HyperTabStrip tsTabs;
        protected HyperTabItem tabDaily;
        protected HyperTabItem tabWeekly;
        protected HyperTabItem tabMonthly;
        protected HyperTabItem tabAll;
        /// <summary>
        /// Target of the client-side TabChanged postback. Its click handler reads the chosen tab
        /// name from __EVENTARGUMENT.
        /// </summary>
        protected LinkButton lnkTabSelector;
        protected JavascriptIncludeControl CommonScripts2;
        protected HtmlGenericControl CalNavViewTable;
        protected HyperButton btnPrev;
        protected HyperButton btnNext;
        protected DatePicker DatePicker;
        protected HyperButton btnGo;
        protected HyperButton btnToday;
        protected HtmlGenericControl lblDisplayText;
        protected HtmlGenericControl CalDailyWeather;
        protected Literal litWeather;
        protected CalendarAll calAll;
        protected CalendarDaily calDaily;
        protected CalendarWeekly calWeekly;
        protected CalendarMonthly calMonthly;
        /// <summary>
        /// Date posted from the client as invariant text. lnkUpdate_Click switches to the daily
        /// view on that date and then empties the field so later postbacks do not apply it again.
        /// </summary>
        protected HiddenField hfNewDate;
        protected LinkButton lnkUpdate;
        /// <summary>
        /// UID of the item a context menu was opened on. A "*task*" prefix marks a task as
        /// "id|user"; anything else is read as "uid|user|calendar".
        /// </summary>
        protected HiddenField MenuID;

        /// <summary>
        /// Per-request cache of share lists, filled lazily by the SharedResources_ properties and
        /// keyed by item type, so each list is fetched at most once per page instance.
        /// </summary>
        private readonly Dictionary<SharingItem, ShareConnectorData[]> _resources = new Dictionary<SharingItem, ShareConnectorData[]>();
        /// <summary>
        /// Static, so it is shared by every request and user in the application domain. It maps a
        /// room key "room|owner|item" to a hex color and is filled by SharedResources_Rooms with
        /// TryAdd, so the first color stored for a key is the one kept.
        /// </summary>
        private static ConcurrentDictionary<string, string> roomCalendarColors = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Gets ResourceOwner.
        /// </summary>
        public string ResourceOwner {
            get {
                return Global.CurrentUser.EmailAddress;
            }
        }

        /// <summary>
        /// Gets CurrentUserName.
        /// </summary>
        public static string CurrentUserName {
            get {
                return Global.CurrentUser.UserName;
            }
        }

        /// <summary>
        /// Gets a string to pass to 'ClientSideCommand' to add a new event based on the currently focused date
        /// </summary>
        public string NewApptUrl {
            get {
                var state = GetState();

                // add date to new appointment url... based on currently focused date
                var targetDate = UserInformation.ConvertUtcToLocal(state.Mode == CalendarMode.Daily ? state.FocusedDateUTC : DateTime.UtcNow).ToString("d", CultureInfo.InvariantCulture);
                var destination = $"{WebPath.VirtualAppPath}Main/Calendar/frmEvent.aspx?dt={targetDate}";
                // Returns script text, not a URL: it opens the event form in an 800 by 600 window,
                // and OnPreRender assigns it to the new-event button's ClientSideCommand.
                return $"OpenUniqueNewMessage('{destination}', 800, 600, 'null', '');";
            }
        }

        /// <summary>
        /// Gets shared resources calendars.
        /// </summary>
        private ShareConnectorData[] SharedResources_Calendars {
            get {
                // The first read in a request loads the current user's share connectors and keeps
                // only calendar shares; later reads return the cached array.
                if (!this._resources.ContainsKey(SharingItem.Calendar)) {
                    this._resources[SharingItem.Calendar] = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Calendar).ToArray();
                }

                return this._resources[SharingItem.Calendar];
            }
        }

        /// <summary>
        /// Gets shared resources tasks.
        /// </summary>
        private ShareConnectorData[] SharedResources_Tasks {
            get {
                // Same lazy pattern as the calendar list, keeping only task shares.
                if (!this._resources.ContainsKey(SharingItem.Tasks)) {
                    this._resources[SharingItem.Tasks] = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Tasks).ToArray();
                }

                return this._resources[SharingItem.Tasks];
            }
        }

        /// <summary>
        /// Gets shared resources rooms.
        /// </summary>
        private ShareConnectorData[] SharedResources_Rooms {
            get {
                if (!this._resources.ContainsKey(SharingItem.Room)) {
                    // Rooms come from the rooms available to the user in the domain rather than
                    // from share connectors, and are synced with the user's calendar view settings
                    // the first time they are read in a request.
                    this._resources[SharingItem.Room] = RemoteWrapper.GetRoomsAvailableToUser(Global.CurrentUser, Global.CurrentUser.Domain);

                    // Users need to be "shared" a calendar in order to interact with the entire API (database, rest, etc), which usually requires manually adding it in the settings below the calendar
                    // This code auto connects to the resource calendar if not already connected
                    var userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    var viewSettings = userMailSettings.CalendarSettings.ViewSettings;

                    foreach (ShareConnectorData share in this._resources[SharingItem.Room]) {
                        // A room already listed in the view settings takes its color, visibility
                        // and default flag from there.
                        CalendarTaskViewSettings tvs = viewSettings.FirstOrDefault(p => p.UID == share.ItemID);

                        if (tvs != null) {
                            share.CalendarColor = tvs.CalendarViewColor;
                            share.ShowInCalendar = tvs.ShowInCalendar;
                            share.IsDefault = tvs.IsDefault;
                        }
                        else {
                            // A room without view settings gets the next color from ColorFunctions
                            // and a new entry that is shown and marked default. The mail settings
                            // are saved immediately, so each newly seen room costs one save.
                            share.CalendarColor = ColorFunctions.NextColor;

                            tvs = new CalendarTaskViewSettings {
                                Type = ShareType.Room,
                                UID = share.ItemID,
                                FriendlyName = share.FriendlyName,
                                CalendarViewColor = share.CalendarColor,
                                ShowInCalendar = true,
                                IsDefault = true
                            };

                            viewSettings.Add(tvs);

                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);
                        }

                        // The key has the same form as the room menu values built in
                        // LoadConferenceRoomSources, so GetRoomCalendarColor can be called with a
                        // menu value.
                        string uid = $"room|{share.OwnerUsername}|{share.ItemID}";

                        roomCalendarColors.TryAdd(uid, share.CalendarColor);
                    }
                }

                return this._resources[SharingItem.Room];
            }
        }

        /// <summary>
        /// The method that returns room source color
        /// </summary>
        /// <param name="key">Room key value | room|OwnerUserName|ItemID | </param>
        /// <returns>The color in hex format</returns>
        public static string GetRoomCalendarColor(string key) {
            // Only rooms that SharedResources_Rooms has seen since the application domain started
            // are known; any other key yields null.
            if (roomCalendarColors.ContainsKey(key)) {
                return roomCalendarColors[key];
            }

            // Returning null, the client-side code can then return the default color and store it for future calls.
            return null;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <returns>
        /// The state.
        /// </returns>
        private CalendarState GetState() {
            // The state lives in ViewState, so it survives postbacks but not a fresh request. The
            // first call per view creates and stores an empty CalendarState. Every later call in
            // the request returns that same object, so handlers change it in place without storing
            // it again.
            var obj = ViewState["__state"];

            if (obj == null) {
                obj = (ViewState["__state"] = new CalendarState());
            }

            return obj as CalendarState;
        }

        #region Event Handlers

        /// <summary>
        /// The on init.
        /// </summary>
        /// <param name="e">
        /// Event arguments used to control how the Init event is handled.
        /// </param>
        protected override void OnInit(EventArgs e) {

            // Add the TabChanged javascript function to the hypertabstrip
            // It calls __doPostBack to the lnkTabSelector linkbutton, which will allow us to catch the tab changed event on the server
            // This method will not flicker like OnTabChanging will, as the page is redirected before the time the OnTabChanging event get called
            tsTabs.Options.TabChanged = "TabChanged";

            #region ContextMenu

            // Event subscriptions are not kept between requests, so every postback control the
            // page uses is wired again on each request.
            menuContextHolder.Clicked += menuContextHolder_Clicked;

            #endregion ContextMenu

            btnPrev.Click += btnPrev_Click;
            btnNext.Click += btnNext_Click;
            lnkTabSelector.Click += lnkTabSelector_Click;
            lnkUpdate.Click += lnkUpdate_Click;
            menuCalendar.Clicked += menuCalendar_Clicked;
            menuCalendarSourceTitle.Clicked += menuCalendarSourceTitle_Clicked;
            btnGo.Click += btnGo_Click;
            btnDelete.Click += btnDelete_Click;
            btnToday.Click += btnToday_Click;
            menuDeleteInstance.Click += menuDeleteInstance_Click;
            menuMove.Click += menuMove_Click;
            btnMove.Click += btnMove_Click;

            menuAccept.Click += new EventHandler(menuAccept_Click);
            menuDecline.Click += new EventHandler(menuDecline_Click);

            base.OnInit(e);

            searchBar.DoSearch += SearchBarOnDoSearch;
            searchBar.ClearSearch += SearchBarOnClearSearch;

            // Printing is offered only when the browser is not detected as mobile; otherwise
            // btnPrint keeps whatever visibility the markup gives it.
            if (!BrowserHelper.IsMobileBrowser()) {
                btnPrint.Visible = true;
            }

            CommonCssHandler.RegisterCommonCssFile(this, "Print/");
        }

        private void menuAccept_Click(object sender, EventArgs e) {
            this.AcceptOrDeclineMeeting(true);
        }

        private void menuDecline_Click(object sender, EventArgs e) {
            this.AcceptOrDeclineMeeting(false);
        }

        /// <summary>
        /// Method that accepts or declines meeting based on isAccepted status
        /// </summary>
        /// <param name="isAccepted">Boolean determining whether to accept or decline meeting</param>
        private void AcceptOrDeclineMeeting(bool isAccepted) {
            // Each failure below fills {0} with a reason, sets ResultFailure and returns before
            // anything is saved or mailed.
            var failureMessage = "Failed to " + (isAccepted ? "accept" : "decline") + " meeting invitation: {0}";
            NameValueCollection query;

            // The event is identified by the edit, user and cal values inside the posted event
            // argument. Without an "edit" part the method returns silently.
            if (!this.GetQueryString(out query)) {
                return;
            }

            string UID = query["edit"];
            string user = query["user"];

            // Access is checked against the raw cal value before "Calendar_" is mapped to
            // "default"; HasFullAccessToUser already treats both names as the owner's default
            // calendar.
            if (!HasFullAccessToUser(user, query["cal"])) {
                this.ResultFailure = string.Format(failureMessage, "Access denied.");
                return;
            }

            // A missing cal becomes the empty string and is passed to GetCalendarEvents as is.
            string cal = query["cal"] ?? string.Empty;

            if (cal.EqualsInvariant("Calendar_")) {
                cal = "default"; // 'Calendar_' == 'default'.
            }

            CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, cal);

            CalendarEventData calendarEventData = null;
            if ((calendarEventData = calData.FindEvent(UID)) == null) {
                this.ResultFailure = string.Format(failureMessage, "CalendarEventData UID not found.");
                return;
            }

            VCalendar vCalendar = null;
            // The parsed copy already held in ParsedHt is used when present, so the edits below
            // change that object. Otherwise the raw Data is parsed again.
            if ((vCalendar = calData.ParsedHt[UID] as VCalendar) == null) {
                vCalendar = VCalendar.Parse(calendarEventData.Data);
                if (vCalendar == null) {
                    this.ResultFailure = string.Format(failureMessage, "Failed to parse event data.");
                    return;
                }
            }

            CalendarEvent calendarEvent = vCalendar.GetMainEvent();
            if (calendarEvent == null) {
                this.ResultFailure = string.Format(failureMessage, "No event data found.");
                return;
            }

            string organizer = calendarEvent.OrganizedBy.AddressStripped;

            Attendee currentAttendee = null;
            // Each attendee address is reduced to a user name and compared with the login name.
            // Only the first match is changed, and its RSVP value is cleared so the saved copy no
            // longer asks for a reply.
            foreach (var attendee in calendarEvent.AttendeeList) {
                string attendanceEmail = attendee.AddressStripped;
                attendanceEmail = Parser.StripUserName(attendanceEmail);

                if (Global.CurrentUser.UserName.EqualsInvariant(attendanceEmail)) {
                    attendee.Rsvp = string.Empty;
                    attendee.ParticipationStatus = isAccepted ? "ACCEPTED" : "DECLINED";
                    currentAttendee = attendee;
                    break;
                }
            }

            if (currentAttendee == null) {
                this.ResultFailure = string.Format(failureMessage, "Current user not found in attendee list.");
                return;
            }

            //If declining event, add to list of declined events
            if (!isAccepted) {
                // Declines are recorded with the UTC decline time, keyed by UID, so declining the
                // same event again overwrites the earlier entry.
                calData.DeclinedEvents[calendarEventData.UID] = new DeclinedEvent { UID = calendarEventData.UID, DateTime = DateTime.UtcNow };
            }

            // Accepted holds the current UTC time as text, prefixed with "!" for a decline. The
            // event data is reserialized from the edited VCalendar, and the whole calendar is
            // saved before the reply is mailed.
            calendarEventData.Accepted = (isAccepted ? "" : "!") + DateTime.UtcNow.ToString();
            calendarEventData.Data = vCalendar.ToString();
            RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, cal, calData, "WebInterface-FrmCalendar");

            // The reply is a new event carrying only the fields copied here plus the current
            // user's attendee line, wrapped in a VCalendar with method REPLY. The organizer
            // therefore receives just this user's answer for the event with this UID.
            CalendarEvent nreq = new CalendarEvent();
            nreq.UID = calendarEvent.UID;
            nreq.OrganizedBy = calendarEvent.OrganizedBy;
            nreq.DateStart = calendarEvent.DateStart;
            nreq.DateEnd = calendarEvent.DateEnd;
            nreq.Location = calendarEvent.Location;
            nreq.Transparent = calendarEvent.Transparent;
            nreq.Sequence = calendarEvent.Sequence;
            nreq.TimeStamp = calendarEvent.TimeStamp;
            nreq.Summary = calendarEvent.Summary;
            nreq.Class = calendarEvent.Class;
            var replyCalEvent = nreq;
            replyCalEvent.AttendeeList.Add(currentAttendee);

            VCalendar replyCal = new VCalendar() { Method = MethodTypes.REPLY };
            replyCal.EventList.Add(replyCalEvent);

            EventInvitation.SendMail(organizer, replyCalEvent, replyCal, isAccepted, Global.CurrentUser);
        }

        private void btnMove_Click(object sender, EventArgs e) {
            // Moves the events selected in the All view to the calendar named in
            // hfSelectedCalendar.
            calAll.MoveEvents(this.hfSelectedCalendar.Value);
        }

        private void menuMove_Click(object sender, EventArgs e) {
            // The clicked item's argument is the event URL, which carries the edit, user and cal
            // parameters that MoveEvent parses.
            if (this.hfSelectedCalendar.Value != null) {
                var eventArgs = (MenuItemEventArgs)e;
                var eventUrl = eventArgs.argument;

                MoveEvent(eventUrl, this.hfSelectedCalendar.Value);
            }
        }

        /// <summary>
        /// Moves an event to another calendar
        /// </summary>
        /// <param name="eventUrl">The URL of the event to move</param>
        /// <param name="destCalendar">The destination calendar</param>
        private void MoveEvent(string eventUrl, string destCalendar) {
            // The destination must be "user|calendar"; "owner|work" splits into destUser "owner"
            // and destCal "work". A value without '|' is ignored.
            if (destCalendar.IndexOf('|') == -1) {
                return;
            }

            var destUser = destCalendar.Split('|')[0];
            var destCal = destCalendar.Split('|')[1];
            // Everything from the first "edit" onward is parsed as a query string, so
            // "...?edit=u1&user=owner&cal=default" gives UID u1, source user owner and source
            // calendar default.
            var editInd = eventUrl.IndexOf("edit");
            var query = HttpUtility.ParseQueryString(eventUrl.Substring(editInd));
            var sourceUser = query["user"];
            var sourceCal = query["cal"];
            var UID = query["edit"];
            // Both the source and the destination must belong to the current user or be reachable
            // through a Full share of that calendar.
            if (!HasFullAccessToUser(sourceUser, sourceCal) || !HasFullAccessToUser(destUser, destCal)) {
                return;
            }

            // Moving onto the same calendar does nothing. For the same user, "", "default" and
            // "Calendar_" all name the default calendar, so a move from "default" to "" returns
            // here.
            if (destUser.EqualsInvariant(sourceUser) && (destCal.EqualsInvariant(sourceCal) ||
                ((destCal == "" || destCal.EqualsInvariant("default") || destCal.EqualsInvariant("Calendar_")) && (sourceCal == "" || sourceCal.EqualsInvariant("default") || sourceCal.EqualsInvariant("Calendar_"))))) {
                return;
            }

            CalendarData sourceData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, sourceUser, sourceCal);
            if (sourceData.FindEvent(UID) == null) {
                ResultFailure = _.Main.frmCalendar.UIDNotFound;
                return;
            }

            CalendarData destData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, destUser, destCal);
            // The event keeps its UID after the move, so a destination that already holds that UID
            // is refused.
            if (destData.FindEvent(UID) != null) {
                ResultFailure = _.Main.frmCalendar.UIDAlreadyExists;
                return;
            }

            try {
                // The event is added to the destination and removed from the source in memory
                // first. The source is saved before the destination, and any exception from these
                // steps is discarded without a failure message.
                destData.SetEvent(sourceData.FindEvent(UID));
                sourceData.RemoveEvents(UID);

                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, sourceUser, sourceCal, sourceData, "WebInterface-FrmCalendar");
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, destUser, destCal, destData, "WebInterface-FrmCalendar");
            }
            catch {
            }
        }

        private void menuDeleteInstance_Click(object sender, EventArgs e) {
            NameValueCollection query;
            if (!GetQueryString(out query)) {
                return;
            }

            var UID = query["edit"];
            // occurStart is the occurrence start as a DateTime.ToBinary value; long.Parse throws
            // if it is missing or not numeric.
            var instance = query["occurStart"];

            var cal = query["cal"] ?? string.Empty;

            var user = query["user"];

            if (!HasFullAccessToUser(user, cal)) {
                return;
            }

            // The mapping of "Calendar_" to "default" happens after the access check, which
            // already accepts either name.
            if (cal.EqualsInvariant("Calendar_")) {
                cal = "default"; // 'Calendar_' == 'default'.
            }

            bool deletedRecurrence = false;
            bool recurrenceHasAttendees = false;

            var occurStart = DateTime.FromBinary(long.Parse(instance));
            CalendarData data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, cal);
            var vcal = new VCalendar();
            var cEvent = new CalendarEvent();
            var calEventData = data.FindEvent(UID);

            if (calEventData != null) {
                vcal = VCalendar.Parse(calEventData.Data);

                CalendarEvent eventInvite = vcal.GetMainEvent();
                if (eventInvite != null) {

                    cEvent = eventInvite;
                    // Removing one occurrence bumps the sequence number and the last-modified
                    // time. It then adds the occurrence start, in the series' own time zone, to
                    // the excluded dates unless it is already listed.
                    eventInvite.Sequence++;
                    eventInvite.LastModified.Date = DateTime.UtcNow;
                    var excludedDateRecords = new List<DateTimeZone>(eventInvite.ExcludedDates);

                    // Exclude passed in Day event
                    var newDt = new DateTimeZone(occurStart, eventInvite.DateStart.TimeZone);
                    if (!excludedDateRecords.Contains(newDt))
                        excludedDateRecords.Add(newDt);

                    eventInvite.ExcludedDates = excludedDateRecords.ToArray();

                    // Get All Modified Records and delete the one matching RecurrenceID
                    var modifiedRecords = vcal.GetSubEvents(eventInvite);
                    foreach (var modifiedEvent in modifiedRecords) {
                        if (modifiedEvent.RecurrenceID == newDt) {
                            vcal.EventList.Remove(modifiedEvent);
                            break;
                        }
                    }

                    if (eventInvite.AttendeeList != null && eventInvite.AttendeeList.Count > 0) {
                        recurrenceHasAttendees = true;
                    }
                }

                // Data is rewritten whenever the stored event was found, even when no main event
                // could be edited. Only then is the calendar saved.
                calEventData.Data = vcal.ToString();

                deletedRecurrence = true;
            }

            if (deletedRecurrence) {
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, cal, data, "WebInterface-FrmCalendar");
                

            }

            if (deletedRecurrence) {
                if (recurrenceHasAttendees) {
                    // The updated series is mailed as a REQUEST only when it has attendees and the
                    // organizer is empty or is the current user, so the attendees' copies drop the
                    // occurrence. Any failure while building or sending the message is ignored.
                    if (cEvent.OrganizedBy.Address.Length < 1 || cEvent.OrganizedBy.Address == $"MAILTO:{Global.CurrentUser.EmailAddress}") {
                        var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        // A blank reply-to setting falls back to the user's own address.
                        var replyTo = umsd.ReplyToAddress.Trim();

                        if (replyTo.Length == 0) {
                            replyTo = Global.CurrentUser.EmailAddress;
                        }

                        try {
                            var umsdDisplayAs = umsd.UserContactInfo.DisplayAs.Trim();
                            var primaryEmail = Global.CurrentUser.EmailAddress;

                            if (umsdDisplayAs.Length > 0) {
                                // A non-empty display name wraps the address, giving "Name"
                                // <address> in the From header.
                                primaryEmail = $"\"{umsdDisplayAs}\" <{primaryEmail}>";
                            }

                            var mmc = new MimeMessageCreator("text", "calendar; method=REQUEST", umsd.TextEncoding, MIMETransferEncoding.Base64);
                            mmc.Data = vcal.ToString();
                            mmc.From = primaryEmail;
                            mmc.Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(cEvent.Summary, umsd.TextEncoding, "Subject: ").text;
                            mmc.Date = TextHelper.GetRFC822Date();
                            mmc.To = ComposeHelper.GetEncodedEmailAddressList(cEvent.AttendeeCsv, umsd.TextEncoding);
                            mmc.SetHeader("Reply-To", replyTo);

                            // The To header is built from the encoded attendee list, while the
                            // actual recipients are the bare addresses from ParseAddresses.
                            RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, this.ParseAddresses(cEvent.AttendeeCsv), mmc.ToString(), true);
                        }
                        catch {
                            // Cancellation failed... don't care.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the encoded query string with the edit value in it
        /// </summary>
        /// <param name="query">The returned query string</param>
        /// <returns>True if the edit value exists, false otherwise</returns>
        private bool GetQueryString(out NameValueCollection query) {
            query = null;
            // Reads the ASP.NET __EVENTARGUMENT form field. It returns false, leaving query null,
            // when the field is empty or has no "edit". For "x?edit=a&user=b", it parses
            // "edit=a&user=b".
            var eventArgument = Request.Form["__EVENTARGUMENT"];

            if (eventArgument.IsNullOrEmpty()) {
                return false;
            }

            var editIndex = eventArgument.IndexOf("edit");

            if (editIndex < 0) {
                return false;
            }

            query = HttpUtility.ParseQueryString(eventArgument.Substring(editIndex));

            return true;
        }

        /// <summary>
        /// Determines whether the current user may modify the given calendar of the given user
        /// </summary>
        /// <param name="user">The owner of the calendar</param>
        /// <param name="cal">The calendar ("", "default" and "Calendar_" name the owner's default one)</param>
        /// <returns>True if the user is the current user or has full access to that shared calendar, false otherwise</returns>
        private static bool HasFullAccessToUser(string user, string cal) {
            // A null user is refused, and the current user's own name passes for any calendar.
            // Otherwise, for user "owner" and cal "Calendar_", access is granted only if a Full
            // calendar share from that owner has an ItemID that is empty, "default" or
            // "Calendar_".
            if (user == null) {
                return false;
            }

            if (user.EqualsInvariant(Global.CurrentUser.UserName)) {
                return true;
            }

            // Other users' calendars may be changed only through a share with Full access of that
            // calendar. Read or Availability shares, or shares of the owner's other items, are not enough.
            Func<string, bool> isDefault = c => c.IsNullOrEmpty() || c.EqualsInvariant("default") || c.EqualsInvariant("Calendar_");
            return UserCache.GetUsersShareConnectors(Global.CurrentUser).Any(p => p.OwnerUsername == user && p.ShareType == SharingItem.Calendar
                && (p.ItemID.EqualsInvariant(cal) || (isDefault(p.ItemID) && isDefault(cal))) && p.Access == ShareAccess.Full);
        }

        /// <summary>
        /// Parses a group of emails and returns them as a list of strings
        /// </summary>
        /// <param name="emails">The emails</param>
        /// <returns>The list of emails</returns>
        private string[] ParseAddresses(string emails) {
            // Surrounding spaces and semicolons are trimmed before parsing. A leading "mailto:"
            // (seven characters) is cut from each address so that only bare addresses are
            // returned.
            var addresses = EmailParser.GetEmailAddressesFromString(emails.Trim(new[] { ' ', ';' }));
            var value = new List<string>();

            foreach (var address in addresses) {
                if (address.Address.StartsWithInvariant("mailto:")) {
                    address.Address = address.Address.Substring(7);
                }

                value.Add(address.Address);
            }

            return value.ToArray();
        }

        /// <summary>
        /// Fires when the Today button is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void btnToday_Click(object sender, EventArgs e) {
            // Focus moves to local midnight today, stored in UTC. JumpTo(This) then snaps it to
            // the start of the week or month for those views.
            GetState().FocusedDateUTC = UserInformation.ConvertLocalToUtc(DateTime.Now.Date);
            JumpTo(JumpPeriod.This);
        }

        /// <summary>
        /// Fires when the Delete button is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void btnDelete_Click(object sender, EventArgs e) {
            this.calAll.DeleteEvent();
        }

        /// <summary>
        /// Fires when the calendar menu is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="args">the arguments for the click event</param>
        private void menuCalendar_Clicked(object sender, MenuClickedEventArgs args) {
            var calendarState = GetState();
            // Item values are compared in lower case.
            var value = args.ClickedItem.Value.ToLowerInvariant();
            switch (value) {
                case "clear":
                    // "clear" resets every filter: the posted category field, the stored category,
                    // and both the recurring and all-day switches back to shown.
                    hfCatFilter.Value = null;
                    calendarState.Category = "";
                    calendarState.ShowRecurring = true;
                    calendarState.ShowAllDay = true;
                    break;
                case "allcategories":
                    calendarState.Category = "";
                    break;
                case "nocategories":
                    // The marker is stored as the category, and the calendar controls read it
                    // through the shared state.
                    calendarState.Category = "@@NOCATEGORY@@";
                    break;
                case "showrecurring":
                    calendarState.ShowRecurring = !calendarState.ShowRecurring;
                    break;
                case "showallday":
                    calendarState.ShowAllDay = !calendarState.ShowAllDay;
                    break;
                case "overlaycalendars":
                    // Toggling overlay also saves the choice to the user's settings. Turning it
                    // off leaves only the last clicked source enabled.
                    calendarState.OverlayCalendars = !calendarState.OverlayCalendars;
                    SaveOverlaySetting(calendarState.OverlayCalendars);
                    if (!calendarState.OverlayCalendars) {
                        RemoveOverlays();
                    }

                    break;
                case "exportics":
                    calAll.ExportIcs();
                    break;
            }
        }

        /// <summary>
        /// The save overlay setting
        /// </summary>
        /// <param name="overlay">
        /// The overlay.
        /// </param>
        private void SaveOverlaySetting(bool overlay) {
            // The settings are read through UserCache and written back through RemoteWrapper.
            var usersMailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            usersMailSettings.CalendarSettings.OverlaySettings.Calendars = overlay;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, usersMailSettings);
        }

        /// <summary>
        /// Removes the overlays.
        /// </summary>
        private void RemoveOverlays() {
            var curState = GetState();
            // Keeps a single source: the last one switched on, or the first calendar key if none
            // is recorded. Every other enabled calendar, task or room is toggled off through the
            // same Update methods a menu click uses, which also persist the visibility. With
            // calendars A and B on and B last clicked, only A is toggled. Keys are copied into
            // lists first because the loops change the collections they read.
            var dictKeys = new List<string>(curState.Calendars.Keys);

            if (curState.LastClickedItem == null) {
                curState.LastClickedItem = dictKeys[0];
            }

            foreach (var calKey in dictKeys) {
                if (curState.Calendars[calKey] && calKey != curState.LastClickedItem) {
                    this.UpdateCalendarSource(calKey, curState);
                }
            }

            dictKeys = new List<string>(curState.Tasks.Keys);

            foreach (var taskKey in dictKeys) {
                if (curState.Tasks[taskKey] && taskKey != curState.LastClickedItem) {
                    this.UpdateTaskSource(taskKey, curState);
                }
            }

            dictKeys = new List<string>(curState.Rooms.Keys);

            foreach (var roomKey in dictKeys) {
                if (curState.Rooms[roomKey] && roomKey != curState.LastClickedItem) {
                    this.UpdateRoomSource(roomKey, curState);
                }
            }
        }

        /// <summary>
        /// The search bar on clear search.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private void SearchBarOnClearSearch(object sender, EventArgs eventArgs) {
            // The search string lives in the shared state, where the calendar controls read it;
            // clearing stores an empty string.
            GetState().SearchString = string.Empty;
        }

        /// <summary>
        /// Fires when a search event happens
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="searchBarDoSearchEventArgs">the arguments for the search event</param>
        private void SearchBarOnDoSearch(object sender, SearchBarDoSearchEventArgs searchBarDoSearchEventArgs) {
            GetState().SearchString = searchBarDoSearchEventArgs.Query;
        }

        /// <summary>
        /// Fires when the update button is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void lnkUpdate_Click(object sender, EventArgs e) {
            var state = GetState();

            // The category is overwritten on every update postback, including with an empty value.
            state.Category = hfCatFilter.Value;

            if (hfNewDate.Value.HasValue()) {
                // The date is parsed with the invariant culture, matching how NewApptUrl writes
                // dates; text that does not parse makes DateTime.Parse throw.
                var dt = DateTime.Parse(hfNewDate.Value, CultureInfo.InvariantCulture);
                state.Mode = CalendarMode.Daily;
                state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(dt);
                hfNewDate.Value = "";
            }
        }

        /// <summary>
        /// Fires when a context menu item is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="args">the arguments for the click event</param>
        private void menuContextHolder_Clicked(object sender, MenuClickedEventArgs args) {
            var state = GetState();

            // MenuID is set on the client when a context menu opens; an empty value means there is
            // no target, so the click is ignored.
            var UID = this.MenuID.Value;
            if (UID.IsNullOrEmpty()) {
                return;
            }

            switch (args.ClickedItem.Value) {
                case "delete":
                    // "*task*" is six characters, so "*task*t1|owner" passes "t1|owner" to
                    // DeleteTask.
                    if (UID.StartsWith("*task*")) {
                        DeleteTask(state, UID.Substring(6));
                    }
                    else {
                        DeleteCal(state, UID);
                    }
                    break;
            }
        }

        /// <summary>
        /// Deletes a task
        /// </summary>
        /// <param name="state">the calendar state</param>
        /// <param name="UID">the UID/user of the task to delete</param>
        private static void DeleteTask(CalendarState state, string UID) {
            // Expects exactly "id|user"; any other number of parts is ignored.
            var data = UID.Split('|');
            if (data.Length != 2) {
                return;
            }

            var id = data[0];
            var user = data[1];

            var isCurrentUser = user.EqualsInvariant(Global.CurrentUser.UserName);
            var isSharingUser = true;

            // if the selected user id and current user are different, verify the current user has access to shared tasks
            if (!isCurrentUser) {
                // For another owner, any share from that owner with Full access is accepted here.
                var share = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername == user && p.Access == ShareAccess.Full);
                if (share == null) {
                    isSharingUser = false;
                }
            }

            if (!isSharingUser) {
                return;
            }

            // Only the owner's default task list (empty name) is searched. OnDeletedTask is called
            // before the list is saved without the task.
            var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, user, string.Empty);

            var task = tasks.Events.FirstOrDefault(p => p.UID == id);
            if (task != null) {
                RemoteWrapper.OnDeletedTask(Global.CurrentUser, user, id);
                tasks.Events.Remove(task);
                RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, user, string.Empty, tasks);
            }
        }

        /// <summary>
        /// Deletes a calendar event
        /// </summary>
        /// <param name="state">the calendar state</param>
        /// <param name="UID">the UID/user of the calendar event</param>
        private static void DeleteCal(CalendarState state, string UID) {
            // Expects exactly "uid|user|calendar"; any other number of parts is ignored.
            var data = UID.Split('|');

            if (data.Length != 3) {
                return;
            }

            var UUID = data[0];
            var user = data[1];
            var curCal = data[2];

            // A user part equal to the domain name marks a domain resource calendar. It is read
            // through GetDomainResourceCalendarData, and no deleted-appointment notice is sent for
            // it.
            var isDomainResource = user.EqualsInvariant(Global.CurrentUser.Domain);
            var isCurrentUser = user.EqualsInvariant(Global.CurrentUser.UserName);
            var isSharingUser = true;
            ShareConnectorData shareConnectorData = null;

            // if the selected user id and current user are different, verify the current user has access to shared calendars
            if (!isCurrentUser) {
                shareConnectorData = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername == user && p.Access == ShareAccess.Full);

                if (shareConnectorData == null) {
                    isSharingUser = false;
                }
            }

            if (!isSharingUser) {
                return;
            }

            CalendarData calendarData = null;

            //Build calendar list
            if (!isDomainResource) {
                calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, curCal);
            }
            else {
                calendarData = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, curCal);
            }

            var calEventData = calendarData.FindEvent(UUID);

            if (calEventData != null) {
                if (!isDomainResource) {
                    var strEmail = string.Format("{0}@{1}", user, Global.CurrentUser.Domain);
                    RemoteWrapper.OnDeletedAppointments(Global.CurrentUser, strEmail, new List<string> { UUID });
                }

                var vcal = VCalendar.Parse(calEventData.Data);

                // When the first event carries a ResourceID and the current user organized it (or
                // no organizer is set), the booking is also removed from that resource's calendar
                // if it is found there.
                if (!string.IsNullOrEmpty(vcal.EventList[0].ResourceID)) {
                    CalendarEvent cEvent = vcal.EventList[0];

                    if (cEvent.OrganizedBy == null || string.IsNullOrEmpty(cEvent.OrganizedBy.Address) || cEvent.OrganizedBy.Address == $"MAILTO:{Global.CurrentUser.EmailAddress}") {
                        // check for the resource calendar
                        CalendarData resCalendar = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, cEvent.ResourceID);

                        // if it has info and remvoing was successfull
                        if ((resCalendar != null) && resCalendar.FindEvent(UUID) != null) {
                            resCalendar.RemoveEvents(UUID);
                            RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.Domain, cEvent.ResourceID, resCalendar, "WebInterface-FrmCalendar");
                        }
                    }
                }

                var eventInvite = vcal.GetMainEvent();

                // A cancellation is sent only for events not yet over: a single event whose end is
                // still in the future, or a recurring one with any occurrence after now.
                // Occurrences are searched from three years back to seven years ahead in the
                // user's time zone.
                if (eventInvite.RRule.Frequency == RecurringRule.FrequencyTypes.None) {
                    if (eventInvite.DateEnd.Date > DateTime.UtcNow) {
                        EventInvitation.CancelInvitation(vcal);
                    }
                }
                else {
                    var tmi = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                    var dates = eventInvite.DatesInRange(DateTime.UtcNow.AddYears(-3), DateTime.UtcNow.AddYears(7), vcal, tmi);
                    bool wasRecent = false;

                    foreach (var dt in dates) {
                        if (dt > DateTime.UtcNow) {
                            wasRecent = true;
                            break;
                        }
                    }

                    if (wasRecent) {
                        EventInvitation.CancelInvitation(vcal);
                    }
                }

                calendarData.RemoveEvents(calEventData.UID);
                // When deleting through a share, the save targets the share's item, using "" when
                // the share is the owner's default calendar.
                if (shareConnectorData != null) {
                    curCal = shareConnectorData.IsDefault ? "" : shareConnectorData.ItemID;
                }

                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user, curCal, calendarData, "WebInterface-FrmCalendar");
            }
        }

        /// <summary>
        /// Fires when a calendar tab is changed
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void lnkTabSelector_Click(object sender, EventArgs e) {
            var state = GetState();
            switch (Request.Form["__EVENTARGUMENT"]) // Get the value of the __EVENTARGUMENT query string
            {
                case "daily":
                    state.Mode = CalendarMode.Daily;
                    // Daily and weekly reset the date picker to now, while monthly and all keep
                    // the picked date. Focus then takes the picker date (or now when it is empty)
                    // and is snapped by JumpTo.
                    DatePicker.Date = DateTime.Now;
                    break;
                case "weekly":
                    state.Mode = CalendarMode.Weekly;
                    DatePicker.Date = DateTime.Now;
                    break;
                case "monthly":
                    state.Mode = CalendarMode.Monthly;
                    break;
                case "all":
                    state.Mode = CalendarMode.All;
                    break;
            }

            state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(DatePicker.Date ?? DateTime.Now);

            JumpTo(JumpPeriod.This);
        }

        /// <summary>
        /// Fires when the next button is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void btnNext_Click(object sender, EventArgs e) {
            JumpTo(JumpPeriod.Next);
        }

        /// <summary>
        /// Fires when the prev button is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void btnPrev_Click(object sender, EventArgs e) {
            JumpTo(JumpPeriod.Prev);
        }

        /// <summary>
        /// The direction to move in time
        /// </summary>
        enum JumpPeriod {
            /// <summary>
            /// These values are used directly as the multiplier in JumpTo, so This only snaps the
            /// date to the start of the period.
            /// </summary>
            Prev = -1,
            Next = 1,
            This = 0
        }

        /// <summary>
        /// Moves the from the go, prev, or next in time
        /// </summary>
        /// <param name="destination">where to go</param>
        private void JumpTo(JumpPeriod destination) {
            var increment = (int)destination;

            var state = GetState();

            var selectedDate = UserInformation.ConvertUtcToLocal(state.FocusedDateUTC);

            DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Daily moves by one day. Weekly first steps back (at most seven times) to the current
            // culture's first weekday and then adds seven days per step: with Sunday first, a
            // Wednesday steps back 3 days and Next lands on the following Sunday. Monthly steps
            // back to the 1st (the 17th goes back 16 days) and then adds months. All leaves the
            // date unchanged.
            switch (state.Mode) {
                case CalendarMode.Daily: {
                    selectedDate = selectedDate.AddDays(increment);
                    break;
                }
                case CalendarMode.Weekly: {
                    //should not take 7 tries to jump back to the correct beginning of the week
                    for (var i = 0; i < 7 && selectedDate.DayOfWeek != firstDayOfWeek; i++) {
                        selectedDate = selectedDate.AddDays(-1);
                    }

                    selectedDate = selectedDate.AddDays(7 * increment);
                    break;
                }
                case CalendarMode.Monthly: {
                    //should not take 32 tries to jump back to the correct beginning of the month
                    for (var i = 0; i < 32 && selectedDate.Day != 1; i++) {
                        selectedDate = selectedDate.AddDays(-1);
                    }

                    selectedDate = selectedDate.AddMonths(increment);
                    break;
                }
                case CalendarMode.All: {
                    break;
                }
            }

            // The computed local date is stored back in UTC, so later views and handlers all read
            // the snapped value.
            state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(selectedDate);
        }

        /// <summary>
        /// Selects the days that need selected
        /// </summary>
        private void SelectDays() {
            // Weekly and monthly set the picker to select a whole week or month; daily and all
            // leave the previous select mode in place. The picker is then moved to the focused
            // date.
            var state = GetState();

            var localFocusedDate = UserInformation.ConvertUtcToLocal(state.FocusedDateUTC);

            switch (state.Mode) {
                case CalendarMode.Daily: {
                    break;
                }
                case CalendarMode.Weekly: {
                    DatePicker.SelectMode = DatePicker.SelectModes.Week;
                    break;
                }
                case CalendarMode.Monthly: {
                    DatePicker.SelectMode = DatePicker.SelectModes.Month;
                    break;
                }
                case CalendarMode.All: {
                    break;
                }
            }

            DatePicker.Date = localFocusedDate;

            state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(localFocusedDate);
        }

        /// <summary>
        /// Fires when a calendar's source source title is clicked
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="args">the arguments for the click event</param>
        private void menuCalendarSourceTitle_Clicked(object sender, MenuClickedEventArgs args) {
            var state = GetState();
            // Menu values starting with "task|" or "room|" go to the task or room handler;
            // anything else is treated as a calendar key.
            var sourceType = args.ClickedItem.Value;

            // this happens when people use the context menu
            if (sourceType.StartsWithInvariant("task|")) {
                this.UpdateTaskSource(sourceType, state);
            }
            else if (sourceType.StartsWithInvariant("room|")) {
                this.UpdateRoomSource(sourceType, state);
            }
            else {
                this.UpdateCalendarSource(sourceType, state);
            }

            // After the toggle, with overlay off, every other enabled source is switched off, so
            // clicking a calendar shows it alone.
            if (!state.OverlayCalendars) {
                this.RemoveOverlays();
            }
        }

        /// <summary>
        /// Processes the calendar source item clicked
        /// </summary>
        /// <param name="key">The source key</param>
        private void UpdateCalendarSource(string key, CalendarState state) {
            // Unknown keys are ignored. The source is toggled, and one that ends up on becomes
            // LastClickedItem. A key "cal|owner|uid" gives user "owner" and uid "uid".
            if (!state.Calendars.ContainsKey(key)) {
                return;
            }

            state.Calendars[key] = !state.Calendars[key];

            if (state.Calendars[key]) {
                state.LastClickedItem = key;
            }

            var keyArray = key.Split('|');
            var user = keyArray[1];
            var uid = keyArray[2];

            // if the selected user id and current user are equal, use the settings, otherwise update the share connection
            if (user.EqualsInvariant(Global.CurrentUser.UserName)) {
                var umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var calViewSettings = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.UID == uid);

                if ((calViewSettings != null) && (calViewSettings.ShowInCalendar != state.Calendars[key])) {
                    calViewSettings.ShowInCalendar = state.Calendars[key];
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
                }
            }
            else {
                var sca = RemoteWrapper.GetAvailableShare(Global.CurrentUser, user, SharingItem.Calendar, uid);
                if ((sca != null) && (sca.ShowInCalendar != state.Calendars[key])) {
                    sca.ShowInCalendar = state.Calendars[key];
                    RemoteWrapper.ConnectToShare(Global.CurrentUser, sca);
                }
            }
        }

        /// <summary>
        /// Processes the task source item clicked
        /// </summary>
        /// <param name="key">The source key</param>
        private void UpdateTaskSource(string key, CalendarState state) {
            // Works like UpdateCalendarSource for task lists, except that the user's own settings
            // are read through RemoteWrapper.
            if (!state.Tasks.ContainsKey(key)) {
                return;
            }

            state.Tasks[key] = !state.Tasks[key];

            if (state.Tasks[key]) {
                state.LastClickedItem = key;
            }

            var keyArray = key.Split('|');
            var user = keyArray[1];
            var uid = keyArray[2];

            // if the selected user id and current user are equal, use the settings, otherwise update the share connection
            if (user.EqualsInvariant(Global.CurrentUser.UserName)) {
                var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var calViewSettings = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Tasks && p.UID == uid);

                if ((calViewSettings != null) && (calViewSettings.ShowInCalendar != state.Tasks[key])) {
                    calViewSettings.ShowInCalendar = state.Tasks[key];
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
                }
            }
            else {
                var sca = RemoteWrapper.GetAvailableShare(Global.CurrentUser, user, SharingItem.Tasks, uid);
                if ((sca != null) && (sca.ShowInCalendar != state.Tasks[key])) {
                    sca.ShowInCalendar = state.Tasks[key];
                    RemoteWrapper.ConnectToShare(Global.CurrentUser, sca);
                }
            }
        }

        /// <summary>
        /// Processes the rooms source item clicked
        /// </summary>
        /// <param name="key">The source key</param>
        private void UpdateRoomSource(string key, CalendarState state) {
            if (!state.Rooms.ContainsKey(key)) {
                return;
            }

            state.Rooms[key] = !state.Rooms[key];

            if (state.Rooms[key]) {
                state.LastClickedItem = key;
            }

            // Room visibility always goes through the current user's view settings, matched by UID
            // alone. The matching room in a freshly fetched room list then gets the same flag.
            var uid = key.Split('|')[2];

            var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var calViewSettings = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == uid);

            if (calViewSettings.ShowInCalendar != state.Rooms[key]) {
                calViewSettings.ShowInCalendar = state.Rooms[key];
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
            }

            var src = RemoteWrapper.GetRoomsAvailableToUser(Global.CurrentUser, Global.CurrentUser.Domain).FirstOrDefault(p => p.ItemID.EqualsInvariant(uid));

            if (src != null) {
                src.ShowInCalendar = state.Rooms[key];
            }
        }

        /// <summary>
        /// Handles navigational changes (updates the focused date to the selected date)
        /// </summary>
        /// <param name="sender">object raising event</param>
        /// <param name="e">the arguments for the click event</param>
        private void btnGo_Click(object sender, EventArgs e) {
            var state = GetState();

            // Focus takes the picked date as is; unlike tab changes, no JumpTo snapping is applied
            // here.
            if (DatePicker.Date.HasValue) {
                state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(DatePicker.Date.Value);
            }

            switch (state.Mode) {
                case CalendarMode.Daily: {
                    state.Mode = CalendarMode.Daily;
                    break;
                }
                case CalendarMode.Weekly: {
                    state.Mode = CalendarMode.Weekly;
                    break;
                }
                case CalendarMode.Monthly: {
                    state.Mode = CalendarMode.Monthly;
                    break;
                }
            }

            SetNavText();
        }

        /// <summary>
        /// Called before the page renders.
        /// </summary>
        /// <param name="e">this parameter isn't used for anything and never has a value</param>
        protected override void OnPreRender(EventArgs e) {
            // Runs after all postback handlers, so the chosen control, picker selection, texts and
            // menus reflect the final state of the request.
            SetupProperCalendar();
            SelectDays();
            SetSourceText();
            SetNavText();
            SetupOutlookButton();
            SetupContextMenus();

            btnNewCalendarEvent.ClientSideCommand = NewApptUrl;

            // The All tab shows the total number of events in the enabled calendars, computed on
            // every render.
            tabAll.Count = GetEventCount();

            var state = GetState();

            menuCalFilterRecurring.Checked = state.ShowRecurring;
            menuCalFilterAllDay.Checked = state.ShowAllDay;
            menuOverlay.Checked = state.OverlayCalendars;

            // Check marks are restored from the state because the menu items are rebuilt on every
            // request.
            foreach (MenuItem calMenu in menuCalendarSource.Items) {
                if (state.Calendars.ContainsKey(calMenu.Value)) {
                    calMenu.Checked = state.Calendars[calMenu.Value];
                }
            }

            foreach (MenuItem taskMenu in menuTaskSource.Items) {
                if (state.Tasks.ContainsKey(taskMenu.Value)) {
                    taskMenu.Checked = state.Tasks[taskMenu.Value];
                }
            }

            foreach (MenuItem roomMenu in menuRoomSource.Items) {
                if (state.Rooms.ContainsKey(roomMenu.Value)) {
                    roomMenu.Checked = state.Rooms[roomMenu.Value];
                }
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Displays the correct calendar control and header based on the current mode
        /// </summary>
        private void SetupProperCalendar() {
            CalNavViewTable.Visible = true;

            btnEdit.Visible = false;
            btnDelete.Visible = false;

            var state = GetState();

            calDaily.Visible = state.Mode == CalendarMode.Daily;
            calWeekly.Visible = state.Mode == CalendarMode.Weekly;
            calMonthly.Visible = state.Mode == CalendarMode.Monthly;
            // Only the control matching the mode is shown. The All view hides the date navigation
            // and shows Edit and Delete, whose context menu calAll builds.
            calAll.Visible = state.Mode == CalendarMode.All;

            if (state.Mode == CalendarMode.All) {
                CalNavViewTable.Visible = false;

                btnEdit.Visible = true;
                btnDelete.Visible = true;

                calAll.CreateContextMenu(btnEdit, btnDelete);
            }

            menuColumns.Visible = state.Mode == CalendarMode.All;
            menuExportICS.Visible = state.Mode == CalendarMode.All;
        }

        /// <summary>
        /// Gets the event count from all the visible calendars
        /// </summary>
        /// <returns>the event count</returns>
        private int GetEventCount() {
            // Counts events in the user's own enabled calendars, reading the default one by the
            // empty name. Shared calendars count only with enterprise licensing, when enabled, and
            // with access above Availability. Full access counts every event; lesser access counts
            // only events with Normal sensitivity.
            var count = 0;

            var curState = GetState();
            
            var userCalendars = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress)
                .CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);

            foreach (var calendar in userCalendars) {
                var key = $"cal|{Global.CurrentUser.UserName}|{calendar.UID}";
                if (curState.Calendars.ContainsKey(key) && curState.Calendars[key]) {
                    count += UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, calendar.IsDefault ? "" : calendar.UID).Events.Count;
                }
            }

            if (LicensingHelper.Details.HasEnterpriseFunctionality) {
                foreach (var share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Calendar)) {
                    var key = $"cal|{share.OwnerUsername}|{share.ItemID}";
                    if (curState.Calendars.ContainsKey(key) && curState.Calendars[key] && share.Access > ShareAccess.Availability) {
                        if (share.IsDomainResource) {
                            count += RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, share.ItemID).Events.Cast<CalendarEventData>().Count(p => p.SensitivityType == SensitivityTypes.Normal || share.Access == ShareAccess.Full);
                        }
                        else {
                            count += UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, share.OwnerUsername, share.IsDefault ? "" : share.ItemID).Events.Cast<CalendarEventData>().Count(p => p.SensitivityType == SensitivityTypes.Normal || share.Access == ShareAccess.Full);
                        }
                    }
                }
            }

            return count;
        }

        #endregion

        #region Control Settings

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e) {
            // The client-side Initialize call is registered on every request. The server-side
            // Initialize runs only on the first, non-postback load.
            ScriptManager.RegisterStartupScript(this, GetType(), "init", "Initialize();", true);
            DatePicker.PostTriggerID = btnGo.ClientID;

            if (!IsPostBack) {
                Initialize();
            }

            // The task source menu is hidden when the domain turns tasks off.
            if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).ShowTasks) {
                menuTaskSource.Visible = false;
            }

            //clear when coming to the calendar page to show fresh weather info
            Session["__Weather"] = null;

            // Both run on every request: the controls must share the current state, and menu items
            // built in code must be rebuilt each time.
            ConfigureControls();
            LoadSources();

            CommonCssHandler.RegisterCommonCssFile(this, "Popup/");
        }

        /// <summary>
        /// set's up context menu information
        /// </summary>
        private void SetupContextMenus() {
            contextCalendarAdd.CreateContext(null, menuContextAddHolder);
            contextCalendar.CreateContext(null, menuContextHolder_Clicked, menuContextHolder);
        }

        /// <summary>
        /// Formats the button if the user has a single-user license.
        /// </summary>
        private void SetupOutlookButton() {
            menuAddToOutlook.ClientSideCommand = string.Format("javascript: OpenPopup('{0}')", "calendar");

            if (!LicensingHelper.Details.HasEnterpriseFunctionality) {
                menuAddToOutlook.Visible = false;
            }
        }

        /// <summary>
        /// configures the controls on the screen
        /// </summary>
        private void ConfigureControls() {
            var state = GetState();

            (new List<BaseCalendarControl> { calDaily, calWeekly, calMonthly, calAll }).Each(c => c.CalendarSettings = state);

            // The static AllCalendarSettings is assigned the same state object as the four
            // controls.
            CalendarAll.AllCalendarSettings = state;
            // Reading SharedResources_Rooms here loads and syncs the rooms, so the room menu
            // appears only when at least one room is available.
            menuRoomSource.Visible = (SharedResources_Rooms.Length > 0);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize() {
            var state = GetState();
            state.FocusedDateUTC = UserInformation.ConvertLocalToUtc(DateTime.Now.Date);
            DatePicker.Date = DateTime.Now;

            var cSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings;

            // DefaultView selects both the mode and the matching tab index (0 to 3). An unknown
            // value leaves both as they were.
            switch (cSettings.DefaultView) {
                case "daily": {
                    state.Mode = CalendarMode.Daily;
                    tsTabs.SelectedIndex = 0;
                    break;
                }
                case "weekly": {
                    state.Mode = CalendarMode.Weekly;
                    tsTabs.SelectedIndex = 1;
                    break;
                }
                case "monthly": {
                    state.Mode = CalendarMode.Monthly;
                    tsTabs.SelectedIndex = 2;
                    break;
                }
                case "all": {
                    state.Mode = CalendarMode.All;
                    tsTabs.SelectedIndex = 3;
                    break;
                }
            }

            state.OverlayCalendars = cSettings.OverlaySettings.Calendars;

            // Snaps today to the start of the week or month for the chosen default view.
            JumpTo(JumpPeriod.This);

            if (cSettings.DefaultCalendar.HasValueTrimmed()) {
                return;
            }

            SetSourceText();
        }

        /// <summary>
        /// Sets the text of the source menu
        /// </summary>
        private void SetSourceText() {
            Title = GlobalStrings.Calendar;

            // Menu headings are HTML-encoded before use.
            menuCalendarSource.Text = XSSHelper.SanitizeForHtml(GlobalStrings.Calendars);
            menuTaskSource.Text = XSSHelper.SanitizeForHtml(GlobalStrings.Tasks);
            menuRoomSource.Text = XSSHelper.SanitizeForHtml(GlobalStrings.ConferenceRooms);
        }

        /// <summary>
        /// Sets the navigation text.
        /// </summary>
        private void SetNavText() {
            var state = GetState();

            var selectedDate = UserInformation.ConvertUtcToLocal(state.FocusedDateUTC);

            // Weather is hidden unless the daily view finds a forecast for the focused day.
            CalDailyWeather.Visible = false;

            switch (state.Mode) {
                case CalendarMode.Daily: {
                    tsTabs.SelectedIndex = 0;
                    lblDisplayText.InnerText = selectedDate.ToLongDateString();

                    BuildDailyWeather();
                    break;
                }
                case CalendarMode.Weekly: {
                    tsTabs.SelectedIndex = 1;
                    lblDisplayText.InnerText = string.Format(GlobalStrings.WeekOf, selectedDate.ToLongDateString());
                    break;
                }
                case CalendarMode.Monthly: {
                    tsTabs.SelectedIndex = 2;
                    // "y" is the current culture's year-month pattern.
                    lblDisplayText.InnerText = selectedDate.ToString("y");
                    break;
                }
                case CalendarMode.All: {
                    tsTabs.SelectedIndex = 3;
                    lblDisplayText.InnerText = GlobalStrings.AllEvents;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the daily weather.
        /// </summary>
        private void BuildDailyWeather() {
            // Try/Catch necessary because getting the CurrentWeek will fail if the weather was recently changed (since the page
            // will be requesting special properties for the date or temperature scales)
            try {
                // Forecasts are keyed by the local calendar date. A date with no cached forecast
                // leaves the weather panel hidden.
                var forecastDate = UserInformation.ConvertUtcToLocal(GetState().FocusedDateUTC).Date;

                if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ShowWeather) {
                    if (!UserCache.Weather.ContainsKey(forecastDate)) {
                        return;
                    }

                    CalDailyWeather.Visible = true;

                    litWeather.Text = WeatherManager.BuildWeatherText(true, forecastDate, SkinImages);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Converts the share access enum to a readable string
        /// </summary>
        /// <param name="value">the ShareAccess enum</param>
        /// <returns>the string representing the ShareAccess value</returns>
        private string ShareAccessToString(ShareAccess value) {
            switch (value) {
                // Unknown access values fall back to the None text.
                case ShareAccess.None:
                    return GlobalStrings.Sharing_None;
                case ShareAccess.Availability:
                    return GlobalStrings.Sharing_Availability;
                case ShareAccess.Read:
                    return GlobalStrings.Sharing_Read;
                case ShareAccess.Full:
                    return GlobalStrings.Sharing_Full;
                default:
                    return GlobalStrings.Sharing_None;
            }
        }

        #region Populating Calendar Sources

        /// <summary>
        /// Load the calendar sources and inserts the items into the source menu
        /// </summary>
        private void LoadSources() {
            // Calendar, task and room sources are loaded in that order on every request.
            this.LoadCalendarSources();
            this.LoadTaskSources();
            this.LoadConferenceRoomSources();
        }

        /// <summary>
        /// Loads the calendar sources
        /// </summary>
        private void LoadCalendarSources() {
            // get the users stateKey, first state if none found
            var state = GetState();

            var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var userCalendars = umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);

            // there are no views to show... need to add them
            if (userCalendars.Count() == 0) {
                this.PopulateDefaultCalendars(umsd);
                userCalendars = umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);
            }

            // get user's calendars
            foreach (var userCalendar in userCalendars) {
                // create menu item
                MenuItem menu = new MenuItem();
                menu.ID = $"menuCalSource|{Global.CurrentUser.UserName}|{userCalendar.UID}";
                menu.Mode = MenuItem.Modes.ClientSide;
                menu.ColorSwatch = userCalendar.CalendarViewColor;
                menu.Text = userCalendar.FriendlyName;
                menu.Value = $"cal|{Global.CurrentUser.UserName}|{userCalendar.UID}";

                menuCalendarSource.Items.Add(menu);

                // State keys are added only when absent, so a source's initial visibility comes
                // from settings once and later toggles survive postbacks while the menu is
                // rebuilt.
                if (!state.Calendars.ContainsKey(menu.Value)) {
                    var cState = userCalendar.ShowInCalendar;

                    state.Calendars.Add(menu.Value, cState);
                }
            }

            // get shared calendars
            if (!CustomMailPage.HasEnterpriseFunctionality) {
                return;
            }

            var domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            var showSharedCalendars = domainSettings.SharedCalendars;

            if (!showSharedCalendars) {
                return;
            }

            foreach (ShareConnectorData share in this.SharedResources_Calendars) {
                if (share.Access != ShareAccess.None) {
                    MenuItem menu = new MenuItem();
                    menu.ID = $"menuCalSource|{share.OwnerUsername}|{share.ItemID}";
                    menu.Mode = MenuItem.Modes.ClientSide;
                    menu.ColorSwatch = share.CalendarColor;
                    menu.Text = string.Format("{0} ({1})", share.FriendlyName, this.ShareAccessToString(share.Access));
                    menu.Value = $"cal|{share.OwnerUsername}|{share.ItemID}";

                    menuCalendarSource.Items.Add(menu);

                    if (!state.Calendars.ContainsKey(menu.Value)) {
                        state.Calendars.Add(menu.Value, share.ShowInCalendar);
                    }
                }
            }
        }

        /// <summary>
        /// The populate default calendars.
        /// </summary>
        /// <param name="umsd">
        /// The umsd.
        /// </param>
        private void PopulateDefaultCalendars(UserMailSettingsData umsd) {
            // The default view points at the UniqueID of the user's default calendar (empty name),
            // with a fixed color, shown and marked default.
            CalendarTaskViewSettings ctvs = new CalendarTaskViewSettings {
                Type = ShareType.Calendar,
                UID = UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "").UniqueID,
                FriendlyName = GlobalStrings.MyCalendar,
                CalendarViewColor = "#559CD4",
                ShowInCalendar = true,
                IsDefault = true
            };

            umsd.CalendarSettings.ViewSettings.Add(ctvs);

            var showSharedCalendars = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedCalendars;

            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }

        /// <summary>
        /// Loads the task sources
        /// </summary>
        private void LoadTaskSources() {
            var state = GetState();

            var domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            if (!domainSettings.ShowTasks) {
                return;
            }

            var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var userTasks = umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Tasks);

            // there are no views to show... need to add them
            if (userTasks.Count() == 0) {
                // Runs when the user has no task views, adding a default task list entry.
                this.PopulateDefaultTasks(umsd);
            }

            foreach (var userTask in userTasks) {
                MenuItem menu = new MenuItem();
                menu.ID = $"menuTaskSource|{Global.CurrentUser.UserName}|{userTask.UID}";
                menu.Mode = MenuItem.Modes.ClientSide;
                menu.ColorSwatch = userTask.CalendarViewColor;
                menu.Text = userTask.FriendlyName;
                menu.Value = $"task|{Global.CurrentUser.UserName}|{userTask.UID}";

                menuTaskSource.Items.Add(menu);

                if (!state.Tasks.ContainsKey(menu.Value)) {
                    var cState = userTask.ShowInCalendar;
                    state.Tasks.Add(menu.Value, cState);
                }
            }

            // get shared tasks
            if (!CustomMailPage.HasEnterpriseFunctionality) {
                return;
            }

            if (!domainSettings.SharedTasks) {
                return;
            }

            foreach (var share in this.SharedResources_Tasks) {
                if (share.Access != ShareAccess.None) {
                    MenuItem menu = new MenuItem();
                    menu.ID = $"menuTaskSource|{share.OwnerUsername}|{share.ItemID}";
                    menu.Mode = MenuItem.Modes.ClientSide;
                    menu.ColorSwatch = share.CalendarColor;
                    menu.Text = $"{share.FriendlyName} ({ShareAccessToString(share.Access)})";
                    menu.Value = $"task|{share.OwnerUsername}|{share.ItemID}";

                    menuTaskSource.Items.Add(menu);

                    if (!state.Tasks.ContainsKey(menu.Value)) {
                        state.Tasks.Add(menu.Value, share.ShowInCalendar);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the default tasks for a user
        /// </summary>
        /// <param name="umsd">the user's mail settings</param>
        private void PopulateDefaultTasks(UserMailSettingsData umsd) {
            // The default task view points at the UniqueID of the user's default task list, with a
            // fixed color, and is shown in both the calendar and the tasks view.
            var ctvs = new CalendarTaskViewSettings {
                Type = ShareType.Tasks,
                UID = UserCache.GetUsersTasks(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "").UniqueID,
                FriendlyName = GlobalStrings.MyTasks,
                CalendarViewColor = "#7FC56F",
                ShowInCalendar = true,
                ShowInTasks = true,
                IsDefault = true
            };

            umsd.CalendarSettings.ViewSettings.Add(ctvs);

            var domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            var showSharedTasks = domainSettings.SharedTasks;

            if (!showSharedTasks) {
                return;
            }

            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }

        /// <summary>
        /// Loads the conference room sources
        /// </summary>
        private void LoadConferenceRoomSources() {
            var state = GetState();

            var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            foreach (ShareConnectorData share in this.SharedResources_Rooms) {
                if (share.Access != ShareAccess.None) {
                    // A room without a color falls back to the view settings entry with the same
                    // UID, which also supplies its visibility and default flag.
                    if (share.CalendarColor.IsNullOrEmpty()) {
                        var vs = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID.EqualsInvariant(share.ItemID));

                        if (vs != null) {
                            share.CalendarColor = vs.CalendarViewColor;
                            share.ShowInCalendar = vs.ShowInCalendar;
                            share.IsDefault = vs.IsDefault;
                        }
                    }

                    MenuItem menu = new MenuItem();
                    menu.ID = $"menuRoomSource|{share.OwnerUsername}|{share.ItemID}";
                    menu.Mode = MenuItem.Modes.ClientSide;
                    menu.ColorSwatch = share.CalendarColor;
                    menu.Text = $"{share.FriendlyName} ({ShareAccessToString(share.Access)})";
                    menu.Value = $"room|{share.OwnerUsername}|{share.ItemID}";

                    menuRoomSource.Items.Add(menu);

                    if (!state.Rooms.ContainsKey(menu.Value)) {
                        state.Rooms.Add(menu.Value, share.ShowInCalendar);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
