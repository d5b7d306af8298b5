/*
 * Renders a seven-day calendar strip as a user control. During pre-render it fills a header row
 * and a body row of seven cells each, starting from the user's focused date in local time. Each
 * header cell gets the day name, a link that opens the new-appointment form for that day, and a
 * weather div if any day in the week has weather. Each body cell is filled by
 * BuildEventAndTaskList. It gathers the day's items from the user's own and shared calendars, task
 * folders and room calendars that are switched on in CalendarSettings, sorts them by start and
 * writes them as HTML divs. The two BuildEventOccurrence overrides are called back from the base
 * class while occurrences are built, and they replace the occurrence text with the markup used in
 * this view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SmartAssembly.Attributes;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Calendar;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Main;
using System.Globalization;

namespace RenbeRix.UserControls.Calendar
{
    /// <summary>
    /// The header cells cellWeeklyHeader1..7 and the body cells cellWeekly1..7 pair up by position,
    /// so cell n in each list is the same day.
    /// </summary>
    public class CalendarWeekly : BaseCalendarControl
    {
        protected HtmlTable tblWeeklyHeader;
        protected HtmlTableCell cellWeeklyHeader1;
        protected HtmlTableCell cellWeeklyHeader2;
        protected HtmlTableCell cellWeeklyHeader3;
        protected HtmlTableCell cellWeeklyHeader4;
        protected HtmlTableCell cellWeeklyHeader5;
        protected HtmlTableCell cellWeeklyHeader6;
        protected HtmlTableCell cellWeeklyHeader7;
        protected HtmlTable tblWeekly;
        protected HtmlTableCell cellWeekly1;
        protected HtmlTableCell cellWeekly2;
        protected HtmlTableCell cellWeekly3;
        protected HtmlTableCell cellWeekly4;
        protected HtmlTableCell cellWeekly5;
        protected HtmlTableCell cellWeekly6;
        protected HtmlTableCell cellWeekly7;
        protected EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;

        /// <summary>
        /// Target of the onclick script in each header link; the day is appended as a query
        /// parameter.
        /// </summary>
        public string NewApptUrl {
            get
            {
                return string.Format("{0}Main/Calendar/frmEvent.aspx", WebPath.VirtualAppPath );
            }
        }
       
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// PreRender runs after postback event handlers, so the strip reflects any CalendarSettings
        /// changes those handlers made.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            BuildList();
        }

        private void BuildList()
        {
            DateTime weekday, iterationDate;
            DateTime today = UserInformation.ConvertUtcToLocal(DateTime.UtcNow).Date;
            // Header cells in column order; each loop below gives a cell the focused date plus its
            // index in days.
            var weekdayCells = new List<HtmlTableCell> { cellWeeklyHeader1, cellWeeklyHeader2, cellWeeklyHeader3, cellWeeklyHeader4, cellWeeklyHeader5, cellWeeklyHeader6, cellWeeklyHeader7 };
            // The week starts at the focused date itself, not at a fixed weekday, so focusing a
            // Wednesday shows Wednesday through the next Tuesday.
            iterationDate = UserInformation.ConvertUtcToLocal(CalendarSettings.FocusedDateUTC).Date; 

            // Configurer calendar header
            foreach (var cell in weekdayCells)
            {
                weekday = iterationDate.Date;
                // Saturday and Sunday columns stay in the table but are hidden unless
                // ShowWeekendsWeekly is set; the body loop repeats this test so header and body
                // columns match.
                bool weekend = weekday.DayOfWeek == DayOfWeek.Saturday || weekday.DayOfWeek == DayOfWeek.Sunday;

                //Show/hide weekend column
                cell.Visible = !weekend || BusinessHours.ShowWeekendsWeekly;
                
                //Check for current day and apply CSS class
                cell.Attributes["class"] = "";
                // Both sides are local dates, so the highlight follows the user's time zone rather
                // than the server's.
                if (iterationDate.Date == today)
                {
                    cell.Attributes["class"] += " currentday";
                }
                
                //Add date/time header
                string sDayofWeek = iterationDate.ToString("dddd");
                string sDate = iterationDate.ToString("MMM dd");
                // The day goes into the query string in the invariant short date pattern, so it
                // does not vary with the user's culture, while the visible name and date use the
                // current culture.
                var onClickEvent = String.Format("OpenNewMessage('{0}?day={1}', 800, 600);", NewApptUrl, weekday.ToString("d", System.Globalization.CultureInfo.InvariantCulture));
                // The whole onclick script passes through SanitizeForAttribute because it sits
                // inside a single-quoted attribute; the day name and date text are written as they
                // are.
                cell.Controls.Add(new LiteralControl(string.Format("{0}<a href='#' onclick='{1}'>{2}</a>", sDayofWeek, XSSHelper.SanitizeForAttribute(onClickEvent), sDate)));

                iterationDate = iterationDate.AddDays(1);
            }

            // Add HTML for weather header
            bool showHeader = false;
            // Each pass restarts from the focused date, because the previous loop left
            // iterationDate seven days ahead.
            iterationDate = UserInformation.ConvertUtcToLocal(CalendarSettings.FocusedDateUTC).Date;

            foreach (HtmlTableCell cell in weekdayCells)
            {
                // Once one day reports weather, the || skips IsWeatherAvailable for the remaining
                // days.
                showHeader = showHeader || IsWeatherAvailable(iterationDate);
                iterationDate = iterationDate.AddDays(1);
            }

            if (showHeader)
            {
                iterationDate = UserInformation.ConvertUtcToLocal(CalendarSettings.FocusedDateUTC).Date;

                foreach (HtmlTableCell cell in weekdayCells)
                {
                    string sWeather = GetWeatherString(iterationDate);
                    // Days without weather get a non-breaking space, so every header cell still
                    // receives a weather div.
                    if (sWeather.IsNullOrEmpty())
                    {
                        sWeather = "&nbsp;";
                    }

                    cell.Controls.Add(new LiteralControl("<div class='weather'>" + sWeather + "</div>"));
                    iterationDate = iterationDate.AddDays(1);
                }
            }

            //Add event/item HTML
            var cells= new List<HtmlTableCell>();
            // Body cells in the same column order as weekdayCells.
            cells.Add(cellWeekly1);
            cells.Add(cellWeekly2);
            cells.Add(cellWeekly3);
            cells.Add(cellWeekly4);
            cells.Add(cellWeekly5);
            cells.Add(cellWeekly6);
            cells.Add(cellWeekly7);
            iterationDate = UserInformation.ConvertUtcToLocal(CalendarSettings.FocusedDateUTC).Date;
            foreach (HtmlTableCell cell in cells)
            {
                //Check for current day and apply CSS class
                cell.Attributes["class"] = "";
                // Every body cell is marked rtclickable and carries its day in calday, in the same
                // invariant pattern as the day parameter of the header links.
                cell.Attributes["class"] += " rtclickable";
                weekday = iterationDate.Date;
                bool weekend = weekday.DayOfWeek == DayOfWeek.Saturday || weekday.DayOfWeek == DayOfWeek.Sunday;
                
                cell.Visible = !weekend || BusinessHours.ShowWeekendsWeekly;

                if (iterationDate.Date == today)
                {
                    cell.Attributes["class"] += " currentday";
                }

                cell.Attributes["calday"] = weekday.ToString("d", System.Globalization.CultureInfo.InvariantCulture);

                // Items are gathered per day, so the settings and calendar lookups in
                // BuildEventAndTaskList run once for each of the seven cells.
                BuildEventAndTaskList(iterationDate, cell);
                iterationDate = iterationDate.AddDays(1);
            }
        }

        /// <summary>
        /// Collects one day's items into three lists, for calendar events, tasks and room
        /// reservations, each wrapped with its kind and display color, then writes them all to the
        /// cell in start order.
        /// </summary>
        private void BuildEventAndTaskList(DateTime iterationDate, HtmlTableCell cell)
        {
            List<EventOccurrenceAndType> myEvents = new List<EventOccurrenceAndType>();
            List<EventOccurrenceAndType> myTasks = new List<EventOccurrenceAndType>();
            List<EventOccurrenceAndType> roomEvents = new List<EventOccurrenceAndType>();
            List<VCalendar> items = null;
            // The mail settings' view settings list the user's own calendars and task folders with
            // their colors, and they also serve as color overrides for shared ones.
            var usersMailSettings = RemoteWrapper.GetUsersMailSettings( Global.CurrentUser, Global.CurrentUser.EmailAddress );

            #region Calendars
            // Calendars themselves
            // This is a little weird; here we need both a "ID") (right, folders)
            // and an UID  (which is the user's ID, or the empty string for the default)
            // so we have to do some weirdness here
            string folderId;
            foreach( var setting in usersMailSettings.CalendarSettings.ViewSettings.Where( p => p.Type == ShareType.Calendar ))
            {
                // Folder IDs have the form kind|owner|UID and are keys into
                // CalendarSettings.Calendars; a calendar shows only if its key is present and
                // true, so a missing key counts as off.
                folderId = string.Format("cal|{0}|{1}", Global.CurrentUser.UserName, setting.UID );
                // is the calendar on ?
                if (CalendarSettings.Calendars.ContainsKey(folderId) && CalendarSettings.Calendars[folderId])
	            {
                    // The default calendar is loaded with an empty UID, and the event override
                    // relies on that empty ID to match the default view setting for its color.
                    string uid = setting.IsDefault ? "" : setting.UID;
                    items = UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, uid).ParsedEvents.Cast<VCalendar>().ToList();
		            // Own calendars pass the mail settings and a null share, so the event override
		            // takes its color from the view settings.
		            myEvents.AddRange(GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, items, Global.CurrentUser.UserName, null, usersMailSettings, uid ).Select( eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Calendar, Color = setting.CalendarViewColor }).ToList()); 
	            }
            }

            // Shared calendars
            // note since calendars that have been shared to me are not part of mail settings, I get them from cache
            if (LicensingHelper.Details.HasEnterpriseFunctionality)
            {
            	// Shared calendars are read only with enterprise functionality, and the share list
            	// comes from UserCache.
            	foreach (var share in UserCache.GetUsersShareConnectors( Global.CurrentUser ).Where(share => share.ShareType == SharingItem.Calendar)) 
                {
                    // A view setting with the same UID, if one exists, overrides the share's own
                    // color.
                    var setting = usersMailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID);
            		
                    folderId = string.Format("cal|{0}|{1}", share.OwnerUsername, share.ItemID);

                    // is the calendar on ?
                    if (CalendarSettings.Calendars.ContainsKey(folderId) && CalendarSettings.Calendars[folderId] && share.Access > ShareAccess.None )
                    {
                        // get the calendar
                        if (share.IsDomainResource)
                        {
                            // Domain resource shares are read through RemoteWrapper rather than
                            // from the owner's cached calendar.
                            items = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, share.ItemID).ParsedEvents.Cast<VCalendar>().ToList();
                        }
                        else
                        {
                            // A shared non-resource calendar loads the shared one, "Calendar_"
                            // (or an empty ID) standing for the owner's default calendar.
                            items = UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, share.OwnerUsername, share.ItemID == "Calendar_" ? "" : share.ItemID).ParsedEvents.Cast<VCalendar>().ToList();
                        }
                        
                        // get the events
                        myEvents.AddRange(GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, items, share.OwnerUsername, share, null, share.ItemID).Select( eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Calendar, Color = setting != null ? setting.CalendarViewColor : share.CalendarColor })); 
                    }
            	}
            }
            #endregion

            #region Tasks
            // Task calendars
            foreach( var setting in usersMailSettings.CalendarSettings.ViewSettings.Where( p => p.Type == ShareType.Tasks ) )
            {
                // determine folder ID
                // folder ID is different than UID since it must match between default, shared 
                // folders, and domain resources items
                folderId = string.Format("task|{0}|{1}", Global.CurrentUser.UserName, setting.UID );

                // is the calendar on ?
                if (CalendarSettings.Tasks.ContainsKey(folderId) && CalendarSettings.Tasks[folderId])
                {
                    items = UserCache.GetUsersTasks(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "").ParsedEvents.Cast<VCalendar>().ToList();
                    // The Where test does not depend on the item: it keeps every task when
                    // ShowTaskStarts or ShowTaskDues is on, and none when both are off.
                    myTasks = GetTasksForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, items, Global.CurrentUser.UserName, setting.CalendarViewColor).Where(eo => BusinessHours.ShowTaskStarts || BusinessHours.ShowTaskDues).Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Task, Color = setting.CalendarViewColor }).ToList();
                }
            }

            // Shared Tasks
            // note since task folders that have been shared to me are not part of mail settings, I get them from cache
            if (LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                // Shared task folders follow the same key and access rules as shared calendars,
                // under the task| prefix.
                foreach( var share in UserCache.GetUsersShareConnectors( Global.CurrentUser ).Where(share => share.ShareType == SharingItem.Tasks))
                {
                    // check the view settings for a changed color
                    var setting =  usersMailSettings.CalendarSettings.ViewSettings.FirstOrDefault( p => p.UID == share.ItemID );

                    // folder ID is different than UID since it must match between default, shared 
                    // folders, and domain resources items
                    folderId = string.Format("task|{0}|{1}", share.OwnerUsername, share.ItemID );

                    // is the calendar on ?
                    if (CalendarSettings.Tasks.ContainsKey(folderId) && CalendarSettings.Tasks[folderId] && share.Access > ShareAccess.None)
                    {
                        // The owner's task list is loaded with an empty ID, whatever the share's
                        // ItemID.
                        items = UserCache.GetUsersTasks(Global.CurrentUser, Global.CurrentUser.Domain, share.OwnerUsername, "" ).ParsedEvents.Cast<VCalendar>().ToList();
                        myTasks.AddRange(GetTasksForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, items, share.OwnerUsername, 
                            share.CalendarColor).Where(eo => BusinessHours.ShowTaskStarts || BusinessHours.ShowTaskDues)
                            .Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Task, Color = setting != null ? setting.CalendarViewColor : share.CalendarColor }));
                    }
                }
            }
            #endregion

            #region Resource Calendars
            // Room reservations are shown only with enterprise functionality.
            if (LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                var rooms = RemoteWrapper.GetRoomsAvailableToUser(Global.CurrentUser, Global.CurrentUser.Domain);
                string roomId;
                string color;
                foreach (var share in rooms)
                {
                    // Room keys use room|owner|UID in CalendarSettings.Rooms, and any access other
                    // than None passes.
                    roomId = string.Format("room|{0}|{1}", share.OwnerUsername, share.ItemID );
                    if (CalendarSettings.Rooms.ContainsKey(roomId) && CalendarSettings.Rooms[roomId] && share.Access != ShareAccess.None)
                    {
                        // The color comes first from frmCalendar's room color, then from a view
                        // setting with the room's UID, and last from ColorFunctions.NextColor.
                        color = frmCalendar.GetRoomCalendarColor(roomId);
                        if (color == null)
                        {
                            var setting = usersMailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID );
                            if (setting != null)
                            {
                                color = setting.CalendarViewColor;
                            }
                            else
                            {
                                color = ColorFunctions.NextColor;
                            }
                        }
                        items = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, share.ItemID).ParsedEvents.Cast<VCalendar>().ToList();
                        
                        foreach (var o in GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, items, share.OwnerUsername, share, null, share.ItemID ))
                        {
                            // lastTime stays 0 at read access or higher, so Substring(0) keeps the
                            // whole hover text; below read access it moves to where
                            // GlobalStrings.Time first appears, and -1 drops the details.
                            int lastTime = 0;
                            if (share.Access < ShareAccess.Read)
                            {
                                lastTime = o.HoverText.IndexOfInvariant(GlobalStrings.Time);
                            }
                            // The shown text becomes GlobalStrings.RoomReserved, followed by a
                            // line break and the original text from its time div onward, so the
                            // event summary is replaced.
                            int lastNew = o.Text.IndexOfInvariant("<div class='time'");
                            o.Text = string.Format("{0}{1}", GlobalStrings.RoomReserved, lastNew > -1 ? "<br />\r\n" + o.Text.Substring(lastNew) : "");
                            // The hover text starts with the room's friendly name, HTML-encoded.
                            o.HoverText = string.Format("{0}: {1}{2}", GlobalStrings.Room, HttpUtility.HtmlEncode(share.FriendlyName), lastTime > -1 ? "<br />\r\n" + o.HoverText.Substring(lastTime) : "");
                            roomEvents.Add(new EventOccurrenceAndType { Occurrence = o, Type = OccurrenceType.Room, Color = color });
                        }
                    }
                }
            }
            #endregion

            // Sort the room, task and calendar items together by start time
            foreach (var r in roomEvents.Union(myTasks.Union(myEvents)).ToList().OrderBy(o => o.Occurrence.Start).ToList())
            {
                // Union compares these wrapper objects by reference, so every entry stays, and the
                // stable OrderBy keeps rooms, then tasks, then events when start times are equal.
                if (r.Type == OccurrenceType.Calendar)
                {
                    string consumeTimestyle = string.Empty;

                    // All-day events get a diagonal gradient between the foreground and the
                    // calendar color, and timed events get a flat background; CalculateForeground
                    // picks #333333 or #FFFFFF with threshold 0.43.
                    if (r.Occurrence.IsAllDay)
                    {
                        consumeTimestyle = string.Format("style='background: linear-gradient(-45deg, {1}, {1} 10px, {0} 1px, {0}); color: {1};'", r.Color,ColorFunctions.CalculateForeground(r.Color, "#333333", "#FFFFFF", 0.43f));
                    }
                    else
                    {
                        consumeTimestyle = string.Format("style='background-color:{0}; color: {1}'", r.Color, ColorFunctions.CalculateForeground(r.Color, "#333333", "#FFFFFF", 0.43f));
                    }

                    // Placeholders 0 to 2 are empty. Uid, url and hover text go through
                    // SanitizeForAttribute, while Text is inserted as HTML built by the overrides;
                    // recurring items on dark backgrounds get 'recurring', the others get
                    // 'recurring-light'.
                    cell.Controls.Add(new LiteralControl(string.Format(
                        "<div class='item apt{0} {1}{2}' {8} caluid='{3}' calurl='{4}' calhovertext='{5}'>{6}{7}</div>",
                        "",
                        "",
                        "", 
                        XSSHelper.SanitizeForAttribute(r.Occurrence.Uid),
                        XSSHelper.SanitizeForAttribute(r.Occurrence.Url),
                        XSSHelper.SanitizeForAttribute(r.Occurrence.HoverText),
                        r.Occurrence.IsRecurring ? ColorFunctions.IsDarkBackground(r.Color, 0.43f) ? "<div class='recurring'></div>" : "<div class='recurring-light'></div>" : "",
                        r.Occurrence.Text,
                        consumeTimestyle
                        )));
                }
                else if (r.Type == OccurrenceType.Task)
                {
                    // Tasks use a flat background with the same foreground choice as timed events.
                    string hoverText = XSSHelper.SanitizeForAttribute(r.Occurrence.HoverText);
                    string taskStyle = string.Format("style='background-color:{0}; color:{1};'", r.Color, ColorFunctions.CalculateForeground(r.Color, "#333333", "#FFFFFF", 0.43f));
                   
                    
                    // Placeholder 4 is empty, so the task text follows directly and tasks have no
                    // recurring icon.
                    cell.Controls.Add(new LiteralControl(string.Format(
                        "<div class='item task {0}' {6} caluid='{2}' calurl='{3}' calhovertext='{5}'>{4}{1}</div>",
                        "",
                        r.Occurrence.Text,
                        XSSHelper.SanitizeForAttribute(r.Occurrence.Uid), 
                        XSSHelper.SanitizeForAttribute(r.Occurrence.Url),
                        "",
                        hoverText,
                        taskStyle
                        ))); 
                }
                else if (r.Type == OccurrenceType.Room)
                {
                    // Room items keep only the sanitized hover text from the occurrence.
                    string hoverText = XSSHelper.SanitizeForAttribute(r.Occurrence.HoverText);
                    string roomEventsStyle = string.Format("style='background-color:{0}; color:{1};'", r.Color, ColorFunctions.CalculateForeground(r.Color, "#333333", "#FFFFFF", 0.43f));
                    
                    // Room items write empty caluid and calurl attributes, and recurring ones get
                    // the same icon choice as calendar items.
                    cell.Controls.Add(new LiteralControl(string.Format(
                        "<div class='item apt{0} {1}{2}' {8} caluid='{3}' calurl='{4}' calhovertext='{5}'>{6}<p class='item-details'>{7}</p></div>",
                        "",
                        "",
                        "",
                        "",
                        "", 
                        hoverText,
                        r.Occurrence.IsRecurring ? ColorFunctions.IsDarkBackground(r.Color, 0.43f) ? "<div class='recurring'></div>" : "<div class='recurring-light'></div>" : "",
                        r.Occurrence.Text,
                        roomEventsStyle
                        )));
                }
            }
        }

        #region build occurrence
        /// <summary>
        /// Uses Todo to create an occurrence
        /// </summary>
        protected override EventOccurrence BuildEventOccurrence(string mapped, Todo todo, DateTime time, bool isDue, string resourceOwner, string backgroundColor)
        {
            // Called by the base class for each task entry; the appended time div is colored with
            // the foreground chosen for the task folder's background.
            string taskForeground = string.Format("style='color:{0};'", ColorFunctions.CalculateForeground(backgroundColor, "#333333", "#FFFFFF", 0.43f));
            string shortTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            EventOccurrence eventOccurrence = base.BuildEventOccurrence(mapped, todo, time, isDue, resourceOwner, backgroundColor);
            // The culture's short time pattern is spliced into the format item, so 14:30 with
            // pattern h:mm tt shows as 2:30 PM after the base text.
            eventOccurrence.Text = string.Format("{1}<div class='time' {2}>{0:" + shortTimePattern + "}</div>", time, eventOccurrence.Text, taskForeground);

            return eventOccurrence;
        }

        /// <summary>
        /// Uses Event to create an occurrence
        /// </summary>
        protected override EventOccurrence BuildEventOccurrence( string mapped, CalendarEvent evt, DateTime[] results, TimeSpan dur, string userName, ShareConnectorData scd, UserMailSettingsData umsd, string itemID, DateTime local)
        {
            // The color comes from the mail settings when they are given, otherwise from the
            // share.
            string backgroundColor = null;
            if (umsd != null)
            {
                foreach (var setting in umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
                {
                    // && binds before ||, so a setting matches when it is the default and itemID
                    // is empty, or when its UID equals itemID.
                    if (setting.IsDefault && string.IsNullOrEmpty(itemID) || setting.UID == itemID)
                    {
                        backgroundColor = setting.CalendarViewColor;
                        break;
                    }
                }
            }
            else if (scd != null)
            {
                backgroundColor = scd.CalendarColor;
            }

            if (backgroundColor == null)
            {
                // If no color is found, including mail settings with no matching calendar setting,
                // building the occurrence throws NullReferenceException.
                throw new NullReferenceException();
            }

            string calendarForeground = string.Format("style='color:{0};'", ColorFunctions.CalculateForeground(backgroundColor, "#333333", "#FFFFFF", 0.43f));

            EventOccurrence eventOccurrence = base.BuildEventOccurrence(mapped, evt, results, dur, userName, scd, umsd, itemID, local);

            string shortTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            // The location is HTML-encoded and shown in parentheses, using the same foreground
            // color as the time.
            string dateOnlyAppend = evt.Location.HasValue() ? " <div class='location' " + calendarForeground + ">(" + HttpUtility.HtmlEncode(evt.Location) + ")</div>" : "";
            string shortSummary = HttpUtility.HtmlEncode(evt.Summary);
            string body;

            if (eventOccurrence.IsAllDay)
            {
                // Availability-only shares, and non-public events on shares below read access,
                // show GlobalStrings.BusyTime instead of the summary; own calendars, where scd is
                // null, always show it.
                body = scd != null && (scd.Access == ShareAccess.Availability || evt.Class != ClassTypes.Public && scd.Access < ShareAccess.Read)
                           ? string.Format("{0}", HttpUtility.HtmlEncode(GlobalStrings.BusyTime))
                           : string.Format("{0}{1}", shortSummary, dateOnlyAppend);
            }
            else
            {
                // results holds the occurrence's start at index 0 and its end at index 1.
                string sStart = results[0].ToString(shortTimePattern);
                string sEnd = results[1].ToString(shortTimePattern);

                // Only the day of month is compared with the viewed day, so an event from 11 PM to
                // 1 AM, viewed on its second day, shows its start as 11:00 PM (Mon).
                if (results[0].Day != local.Day)
                {
                    sStart = string.Format("{0} ({1})", sStart, results[0].ToString("ddd",System.Globalization.CultureInfo.CurrentCulture));
                }
                if (results[1].Day != local.Day)
                {
                    sEnd = string.Format("{0} ({1})", sEnd, results[1].ToString("ddd", System.Globalization.CultureInfo.CurrentCulture));
                }

                if (scd != null && (scd.Access == ShareAccess.Availability || evt.Class != ClassTypes.Public && scd.Access < ShareAccess.Read))
                {
                    // sStart and sEnd are already strings, so the short time format in the
                    // placeholders leaves them unchanged.
                    body = string.Format("{0}<div class='time' {3}>{1:" + shortTimePattern + "} - {2:" + shortTimePattern + "}</div>",
                        HttpUtility.HtmlEncode(GlobalStrings.BusyTime), sStart, sEnd, calendarForeground);
                }
                else
                {
                    body = string.Format("{0}<div class='time' {4}>{1:" + shortTimePattern + "} - {2:" + shortTimePattern + "}</div>{3}",
                        shortSummary, sStart, 
                        sEnd, dateOnlyAppend, calendarForeground);
                }
            }

            eventOccurrence.Text = body;
            return eventOccurrence;
        }

        #endregion

        /// <summary>
        /// The kind of an item, which selects the markup branch in BuildEventAndTaskList.
        /// </summary>
        [DoNotObfuscateType]
        private enum OccurrenceType
        {
            Task, Calendar, Room
        }

        /// <summary>
        /// Pairs an occurrence with its kind and color; because it does not override equality, the
        /// Union above keeps every instance.
        /// </summary>
        [DoNotObfuscateType]
        private class EventOccurrenceAndType
        {
            public EventOccurrence Occurrence{ get; set; }
            public OccurrenceType Type{ get; set; }
            public string Color{ get; set; }
        }

    }
}
