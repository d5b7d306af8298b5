/*
 * Shows every appointment from the current user's selected own and shared calendars in one
 * sortable, filterable grid, and moves, exports or deletes the rows the user has checked.
 * GetAllEvents loads each enabled calendar, GetCalInfo filters and converts its events into
 * CalInfo rows, and the list is sorted by the session's sort string. GetGridDataSource then
 * applies the search and category filters and returns one page, which GenerateGrid binds during
 * OnPreRender. Per-view state lives in session: CalendarMetaData under "CalendarSection" plus the
 * session key, and the calendar selection in AllCalendarSettings. Each row's MenuID packs
 * uid|owner|calendar, and the actions split it back to group the checked rows by calendar, so each
 * calendar is loaded and saved once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Text;
using System.Web.UI.WebControls.Expressions;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using EvbeDex.Web.WebControls;
using EvbeDex.Web.WebHandlers;
using EvbeDex.Web.Controls;
using ZallaLio.Common;
using EvbeDex.Common;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GridColumn;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses.Calendar;
using RenbeRix.Services;
using RenbeRix.Main;

namespace RenbeRix.UserControls.Calendar
{
    public class CalendarAll : BaseCalendarControl
    {
        /// <summary>
        /// The checkbox column is keyed on MenuID, so CheckedRows yields "uid|owner|calendar"
        /// strings, and every action below splits them on the pipe.
        /// </summary>
        protected EvbeDex.HyperControls.SuperHyperGrid grdAllAppts;
        protected EvbeDex.Web.WebControls.MenuContext contextCalAll;
        protected EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;

        /// <summary>
        /// The handlers are wired in OnInit, before the grid processes postback or callback data,
        /// so a sort change or range selection in this request reaches this control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            grdAllAppts.SortChanged += new SuperHyperGrid.SortChangedEventHandler(grdAllAppts_SortChanged);
            // The grid calls GetUids to turn a row range, or "select all", into MenuIDs across the
            // whole filtered list, not just the loaded page.
            grdAllAppts.GetUidsFunc = this.GetUids;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set up hypergrid JS file
            ((EvbeDex.MasterPages.V5.Inner)Page.Master).RegisterSuperHyperGridService();
        }

        /// <summary>
        /// Rebuilds the full filtered and sorted list: endRow int.MaxValue is clamped to the row
        /// count in GetGridDataSource. It returns all MenuIDs, or the inclusive run between start
        /// and end. Example: vals [a,b,c,d], start "b", end "d" gives indexes 1 and 3, so
        /// GetRange(1, 3) returns b, c, d. If either id is missing, or start comes after end, the
        /// result is an empty list.
        /// </summary>
        private List<string> GetUids(string start, string end, bool all)
        {
            // The count and check value are required out arguments and are not used here.
            int c;
            long chk;
            List<string> vals = GetGridDataSource(CalendarSettings.Guid, out c, out chk, 0, int.MaxValue).Select(n => n.MenuID).ToList();
            if (all)
                return vals;

            int startIdx = vals.IndexOf(start);
            int endIdx = vals.IndexOf(end);
            if (startIdx == -1 || endIdx == -1 || startIdx > endIdx)
                return new List<string>();

            return vals.GetRange(startIdx, endIdx - startIdx + 1);
        }

        /// <summary>
        /// The sort string is saved in the session metadata, so the next GetAllEvents call returns
        /// rows in the new order.
        /// </summary>
        private void grdAllAppts_SortChanged(object sender, SuperHyperGrid.SortChangedEventArgs args)
        {
            CalendarAll.GetCalendarMetaData(CalendarSettings.Guid).SortString = args.SortString;
        }

        /// <summary>
        /// destCalendar must be "owner|calendar". The checked rows are grouped by source calendar.
        /// Each group is then loaded, edited in memory and saved once, inside its own try, so a
        /// failure in one group does not stop the others.
        /// </summary>
        public void MoveEvents(string destCalendar)
        {
            //create a dictionary from the original calendar to its events
            Dictionary<string, List<string>> calToEventUids = new Dictionary<string, List<string>>();
            foreach (string encodedId in grdAllAppts.CheckedRows)
            {
                string[] parts = encodedId.Split('|');
                // Rows that don't split into exactly three parts are skipped. They still count in
                // checkedCount, so they are reported as failures.
                if (parts.Length == 3)
                {
                    string uid = parts[0];
                    string owner = parts[1];
                    string calName = parts[2];
                    string encodedCal = string.Format("{0}|{1}", owner, calName);

                    //create a dictionary from the original calendar to its events
                    if (!calToEventUids.ContainsKey(encodedCal))
                        calToEventUids.Add(encodedCal, new List<string>());

                    calToEventUids[encodedCal].Add(uid);
                }
            }

            // Counts every checked row, including malformed or skipped ones, so any row that is
            // not moved makes successCount fall short and triggers the alert.
            int checkedCount = grdAllAppts.CheckedRows.Count;
            int successCount = 0;
            foreach (var moveEvents in calToEventUids)
            {
                try
                {
                    // The group key was built as "owner|calendar", so index 0 is the owner and
                    // index 1 is the calendar name.
                    string currUser = moveEvents.Key.Split('|')[0];
                    string currCalName = moveEvents.Key.Split('|')[1];

                    //don't allow moving events of other users
                    if (!currUser.EqualsInvariant(Global.CurrentUser.UserName))
                        continue;

                    // Splitting destCalendar happens inside the try. A value with no pipe throws
                    // here, and that group is counted as failed rather than aborting the whole
                    // move.
                    string destUser = destCalendar.Split('|')[0];
                    string destCalName = destCalendar.Split('|')[1];

                    //don't move events to same calendar (or the deafult calendar equivalent)
                    if (destUser.EqualsInvariant(currUser) &&
                        (destCalName.EqualsInvariant(currCalName) ||
                            ((destCalName == "" || destCalName.EqualsInvariant("default") || destCalName.EqualsInvariant("Calendar_")) &&
                                (currCalName == "" || currCalName.EqualsInvariant("default") || currCalName.EqualsInvariant("Calendar_")))))
                    {
                        // A move to the same calendar is counted as a success without touching the
                        // store. Example: moving from "" to "default" for the same user matches
                        // the default-equivalent names on both sides, so all of that group's
                        // events count as moved.
                        successCount += moveEvents.Value.Count;
                        continue;
                    }

                    // Source and destination are loaded once per source group, and the individual
                    // moves below only change these in-memory copies.
                    var origCal = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, currUser, currCalName);
                    var destCal = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, destUser, destCalName);
                    foreach (string uid in moveEvents.Value)
                    {
                        // An event that is missing from the source, or whose UID already exists in
                        // the destination, is left alone and counts as a failure.
                        if (origCal.FindEvent(uid) != null && destCal.FindEvent(uid) == null)
                        {
                            //move the event to the other collection
                            try
                            {
                                // The event is copied before it is removed, so if SetEvent throws,
                                // RemoveEvents is never reached and the event stays in its source
                                // calendar.
                                destCal.SetEvent(origCal.FindEvent(uid));
                                origCal.RemoveEvents(uid);

                                successCount++;
                            }
                            catch { } //swallow the error so we show an error number in notices
                        }
                    }

                    //save them each individually in case part of it fails
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, destUser, destCalName, destCal, "WebInterface-CalenderAll", false);
                    // The destination is written before the source. If this second save throws,
                    // the outer catch counts nothing more, and the event may exist in both stores.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, currUser, currCalName, origCal, "WebInterface-CalenderAll", false);
                }
                catch { }//swallow the error so we show an error with numbers
            }

            // The alert shows only on a partial or total failure. Example: 5 checked and 3 moved
            // formats the message with 3 and 2.
            if (checkedCount > 0 && successCount != checkedCount)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "ErrorMoving", "ShowAlertWindow('"+ string.Format(GlobalStrings.CalendarMoveFailed, successCount, checkedCount-successCount)+"');", true);
            }

            // Checked rows are cleared whatever the outcome, so the next render starts with
            // nothing selected.
            grdAllAppts.ClearInternalCheckedRows();
        }

        /// <summary>
        /// TotalRows holds the filtered row count set by the last GenerateGrid. An empty view shows
        /// an alert and returns false, so the caller stops.
        /// </summary>
        private bool CheckForNumRows()
        {
            if (grdAllAppts.TotalRows == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "NoItemsInView", "ShowAlertWindow('" + RenbeRix.HelperClasses.GlobalStrings.NoItemsInThisView + "');", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one iCalendar text from the checked events, stores it in the export form's
        /// session metadata under this view's key, and has the browser open the export page with
        /// that key.
        /// </summary>
        public void ExportIcs()
        {
            if (!CheckForNumRows())
                return;
            if (grdAllAppts.CheckedRows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "NoItemsSelected", "ShowAlertWindow('" + RenbeRix.HelperClasses.GlobalStrings.NoItemSelected + "');", true);
                return;
            }

            Dictionary<string, List<string>> calToEventUids = new Dictionary<string, List<string>>();
            // The checked rows are grouped by "owner|calendar" in the same way as MoveEvents.
            foreach (string encodedId in grdAllAppts.CheckedRows)
            {
                string[] parts = encodedId.Split('|');
                if (parts.Length == 3)
                {
                    string uid = parts[0];
                    string owner = parts[1];
                    string calName = parts[2];
                    string encodedCal = string.Format("{0}|{1}", owner, calName);

                    //create a dictionary from the original calendar to its events
                    if (!calToEventUids.ContainsKey(encodedCal))
                        calToEventUids.Add(encodedCal, new List<string>());

                    calToEventUids[encodedCal].Add(uid);
                }
            }

            // One calendar for all the events: the head of the first stored calendar (BEGIN:VCALENDAR, VERSION...),
            // then the components of each, a component that several share (their time zone) once.
            StringBuilder sb = new StringBuilder(), head = new StringBuilder(), component = new StringBuilder();
            // Holds the exact text of every nested block already written. HashSet.Add returns
            // false for a repeat, so an identical VTIMEZONE shared by several events is appended
            // only once.
            HashSet<string> written = new HashSet<string>();
            foreach(var moveEvents in calToEventUids)
            {
                string owner = moveEvents.Key.Split('|')[0];
                string calname = moveEvents.Key.Split('|')[1];

                CalendarData cd = null;
                // An owner equal to the user's domain name marks a domain resource calendar, which
                // is read without any share check.
                if (owner.EqualsInvariant(Global.CurrentUser.Domain))
                {
                    cd = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calname);
                }
                else
                {
                    // The default calendar has an empty name here but is shared under the item id
                    // "Calendar_", so the lookup maps "" to that id.
                    var share = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername.EqualsInvariant(owner) && p.ItemID.EqualsInvariant(calname.IsNullOrEmpty() ? "Calendar_" : calname));
                    // Another user's calendar is exported only through a share with Owner access.
                    // A group that fails this check is skipped silently, with no alert.
                    if (!owner.EqualsInvariant(Global.CurrentUser.UserName) && (share == null || share.Access != ShareAccess.Owner))
                        continue;

                    cd = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, owner, calname);
                }

                if (cd != null)
                {
                    foreach (var uid in moveEvents.Value)
                    {
                        CalendarEventData ced;
                        if ((ced = cd.FindEvent(uid)) != null)
                        {
                            // Converts CRLF to LF and drops blank lines, so each element is one
                            // content line of the stored iCalendar text.
                            var lines = ced.Data.ReplaceInvariant("\r\n","\n").Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
                            // The header lines are taken only from the first event written, which
                            // is the one seen while head is still empty.
                            bool first = head.Length == 0;
                            int depth = 0;
                            foreach(var line in lines)
                            {
                                // Tracks nesting depth. With BEGIN:VCALENDAR at depth 1, header
                                // lines such as VERSION go to head; BEGIN:VEVENT raises the depth
                                // to 2, so it and its lines go to component. END:VEVENT is
                                // appended, then the depth drops back to 1 and the block is
                                // flushed. The final END:VCALENDAR is left out and added once at
                                // the end.
                                bool begin = line.StartsWith("BEGIN:", StringComparison.OrdinalIgnoreCase), end = line.StartsWith("END:", StringComparison.OrdinalIgnoreCase);
                                if (begin)
                                    depth++;
                                if (depth > 1)
                                    component.AppendLine(line);
                                else if (first && !end)
                                    head.AppendLine(line);
                                if (end && --depth == 1)
                                {
                                    // The block is appended only the first time its exact text
                                    // appears. The buffer is cleared either way, ready for the
                                    // next block.
                                    if (written.Add(component.ToString()))
                                        sb.Append(component);
                                    component.Clear();
                                }
                            }
                        }
                    }
                }
            }

            // If no event was found, head stays empty, so no header or END:VCALENDAR is added and
            // the stored text is empty.
            if (head.Length > 0)
                sb.Insert(0, head.ToString()).AppendLine("END:VCALENDAR");
            // The export page reads this StringBuilder from the same session metadata, using the
            // key passed in its query string.
            frmCalendarExport.GetMetaData(CalendarSettings.Guid).sb = sb;
            // Registers a client call to DoExport with the export page URL, wrapped in a 1 ms
            // setTimeout so it runs after the page's startup scripts.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "export", "setTimeout(function(){DoExport('"+EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmCalendarExport.aspx?sessionkey=" + CalendarSettings.Guid +"');},1);", true);
        }

        /// <summary>
        /// Deletes the checked events calendar by calendar. Resource calendars need a share with
        /// Full access, while user calendars need the user as owner or a share with Owner access.
        /// Cancellations are sent when an event still has a future date, and copies in a resource
        /// calendar are removed when the user organized the event.
        /// </summary>
        public void DeleteEvent()
        {
            //create a dictionary from the original calendar to its events
            Dictionary<string, List<string>> calToEventUids = new Dictionary<string, List<string>>();
            foreach (string encodedId in grdAllAppts.CheckedRows)
            {
                string[] parts = encodedId.Split('|');
                if (parts.Length == 3)
                {
                    string uid = parts[0];
                    string owner = parts[1];
                    string calName = parts[2];
                    string encodedCal = string.Format("{0}|{1}", owner, calName);

                    //create a dictionary from the original calendar to its events
                    if (!calToEventUids.ContainsKey(encodedCal))
                        calToEventUids.Add(encodedCal, new List<string>());

                    calToEventUids[encodedCal].Add(uid);
                }
            }

            // Rows skipped for lack of access or a missing UID still count here, so they show up
            // as failures in the alert.
            int checkedCount = grdAllAppts.CheckedRows.Count;
            int successCount = 0;
            foreach (var moveEvents in calToEventUids)
            {
                string owner = moveEvents.Key.Split('|')[0];
                string calname = moveEvents.Key.Split('|')[1];
                if (owner.EqualsInvariant(Global.CurrentUser.Domain))
                {
                    // Unlike the user-calendar branch, the calendar name is matched against ItemID
                    // as given, with no mapping from "" to "Calendar_".
                    var resShare = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername.EqualsInvariant(owner) && p.ItemID.EqualsInvariant(calname));
                    if (resShare == null || resShare.Access != ShareAccess.Full)
                        continue;
                    CalendarData cd = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calname);
                    foreach (var uid in moveEvents.Value)
                    {
                        CalendarEventData ced = cd.FindEvent(uid);
                        if (ced != null)
                        {
                            // The stored text is parsed to reach the main event's resource,
                            // organizer, recurrence and end-date fields.
                            VCalendar vc = VCalendar.Parse(ced.Data);
                            CalendarEvent calendarEvent = vc.GetMainEvent();
                            //see if this event was in a resource calendar we own so that we also delete it from there
                            if (calendarEvent.ResourceID.HasValue())
                            {
                                // The resource copy is removed only if the event has no organizer,
                                // an empty organizer address, or exactly "MAILTO:" followed by the
                                // user's address. That comparison is ordinal and case-sensitive.
                                if (calendarEvent.OrganizedBy == null || string.IsNullOrEmpty(calendarEvent.OrganizedBy.Address) || calendarEvent.OrganizedBy.Address == "MAILTO:" + Global.CurrentUser.EmailAddress)
                                {
                                    CalendarData resourceCd = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calendarEvent.ResourceID);
                                    if (resourceCd != null)
                                    {
                                        if (resourceCd.FindEvent(calendarEvent.UID) != null) {
                                            resourceCd.RemoveEvents(calendarEvent.UID);
                                            // Each resource calendar is saved as soon as its copy
                                            // is removed, separately from the calendar being
                                            // cleaned.
                                            RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.Domain, calendarEvent.ResourceID, resourceCd, "WebInterface-CalenderAll", false);
                                        }
                                    }
                                }
                            }

                            //send cancel invites
                            if (calendarEvent.RRule.Frequency == RecurringRule.FrequencyTypes.None)
                            {
                                // A single event sends a cancellation only if the date part of its
                                // end, which is midnight of that day, is later than the current
                                // UTC time.
                                if (calendarEvent.DateEnd.Date > DateTime.UtcNow)
                                    EventInvitation.CancelInvitation(vc);
                            }
                            else
                            {
                                //recurring events need to send the cancel event for any future appointments
                                int tz = RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                // Occurrences are expanded from three years back to seven years
                                // ahead. A series whose only remaining dates lie beyond that
                                // window sends no cancellation.
                                var dates = calendarEvent.DatesInRange(DateTime.UtcNow.AddYears(-3), DateTime.UtcNow.AddYears(7), vc, tz);
                                var sendCancel = false;
                                foreach (var date in dates)
                                {
                                    // One future occurrence is enough to send the cancellation, so
                                    // the loop stops at the first one.
                                    if (date > DateTime.UtcNow)
                                    {
                                        sendCancel = true;
                                        break;
                                    }
                                }
                                if (sendCancel)
                                    EventInvitation.CancelInvitation(vc);
                            }

                            // The event is removed from the in-memory calendar after any
                            // cancellation. The single save below writes all removals at once.
                            cd.RemoveEvents(ced.UID);
                            successCount++;
                        }
                    }

                    // The resource calendar is saved once, after every checked event in this group
                    // has been handled.
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, owner, calname, cd, "WebInterface-CalenderAll", false);
                }
                else
                {
                    var share = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername.EqualsInvariant(owner) && p.ItemID.EqualsInvariant(calname.IsNullOrEmpty() ? "Calendar_" : calname));
                    // The user's own calendars are always allowed. Other users' calendars need a
                    // share with Owner access, and groups without access are skipped silently.
                    if (owner.EqualsInvariant(Global.CurrentUser.UserName) || (share != null && share.Access == ShareAccess.Owner))
                    {
                        CalendarData cd = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, owner, calname);

                        List<string> uids = new List<string>();
                        // Keyed by UID for lookups. ToDictionary needs UIDs that are unique within
                        // the calendar; a duplicate throws ArgumentException, which this method
                        // does not catch.
                        Dictionary<string, CalendarEventData> events = cd.Events.Cast<CalendarEventData>().ToDictionary(p => p.UID);
                        foreach (var uid in moveEvents.Value)
                        {
                            if (events.ContainsKey(uid))
                            {
                                VCalendar vc = VCalendar.Parse(events[uid].Data);
                                CalendarEvent calendarEvent = vc.GetMainEvent();
                                //see if this event was in a resource calendar we own so that we also delete it from there
                                if (calendarEvent.ResourceID.HasValue())
                                {
                                    if (calendarEvent.OrganizedBy == null || string.IsNullOrEmpty(calendarEvent.OrganizedBy.Address) || calendarEvent.OrganizedBy.Address == "MAILTO:" + Global.CurrentUser.EmailAddress)
                                    {
                                        CalendarData resourceCd = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calendarEvent.ResourceID);
                                        if (resourceCd != null)
                                        {
                                            if (resourceCd.FindEvent(events[uid].UID) != null) {
                                                resourceCd.RemoveEvents(events[uid].UID);
                                                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.Domain, calendarEvent.ResourceID, resourceCd, "WebInterface-CalenderAll", false);
                                            }
                                        }
                                    }
                                }

                                //send cancel invites
                                if (calendarEvent.RRule.Frequency == RecurringRule.FrequencyTypes.None)
                                {
                                    if (calendarEvent.DateEnd.Date > DateTime.UtcNow)
                                        EventInvitation.CancelInvitation(vc);
                                }
                                else
                                {
                                    //recurring events need to send the cancel event for any future appointments
                                    int tz = RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                    var dates = calendarEvent.DatesInRange(DateTime.UtcNow.AddYears(-3), DateTime.UtcNow.AddYears(7), vc, tz);
                                    var sendCancel = false;
                                    foreach (var date in dates)
                                    {
                                        if (date > DateTime.UtcNow)
                                        {
                                            sendCancel = true;
                                            break;
                                        }
                                    }
                                    if (sendCancel)
                                        EventInvitation.CancelInvitation(vc);
                                }

                                // Collects the UIDs actually deleted, so OnDeletedAppointments is
                                // told only about those.
                                uids.Add(uid);
                                cd.RemoveEvents(calendarEvent.UID);
                                successCount++;
                            }
                        }

                        RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, owner, calname, cd, "WebInterface-CalenderAll", false);
                        // The owner's address is formed as owner@domain, using the current user's
                        // domain.
                        RemoteWrapper.OnDeletedAppointments(Global.CurrentUser, owner + "@" + Global.CurrentUser.Domain, uids);
                    }
                }
            }

            if (checkedCount > 0)
            {
                // Zero successes gets the generic all-failed alert. A partial result is formatted
                // with successes and failures, for example 4 checked and 1 deleted gives 1 and 3.
                if (successCount == 0)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ErrorDeletingAll", "ShowAlertWindow('"+ RenbeRix.HelperClasses.GlobalStrings.GenericDeleteAllFailed + "');", true);
                }
                else if (successCount != checkedCount)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ErrorDeletingSome", "ShowAlertWindow('" + String.Format(RenbeRix.HelperClasses.GlobalStrings.GenericDeleteSomeFailed, successCount, grdAllAppts.CheckedRows.Count - successCount) + "');", true);
                }
            }

            // The checked rows are cleared so the deleted rows are not still marked when the grid
            // rebuilds.
            grdAllAppts.ClearInternalCheckedRows();
        }

        /// <summary>
        /// Per-view session state, kept under "CalendarSection" plus the session key. SetupMetadata
        /// fills it, the sort handler updates it, and the data methods read it. It is Serializable
        /// so it can be held in a session store that serializes its values.
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType()]
        public class CalendarMetaData
        {
            public string SortString;
            /// <summary>
            /// Holds the filtered row count, which GenerateGrid sets from GetGridDataSource.
            /// </summary>
            public int ApptCount;
            public string SkinPath;  
            /// <summary>
            /// It stays null until SetupMetadata first runs for this key, which is how
            /// SetupMetadata detects a new view.
            /// </summary>
            public UserData CurrentUser;
            public bool ShowRecurring;
            public bool ShowAllDay;
            public string SearchString;
            public string Category;
        }

        /// <summary>
        /// One grid row, built by FromEvent from a parsed event plus the calendar it came from. It
        /// is Serializable so it can be stored in a serializing session.
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType()]
        public class CalInfo
        {
            public string CalendarName { get; set; }
            public string FriendlyName { get; set; }
            public bool AllDay { get; set; }
            public string Guid { get; set; }
            public string Owner { get; set; }
            public string Subject { get; set; }
            public DateTime DateStartTime { get; set; }
            /// <summary>
            /// Formats with the "g" short date and time pattern of the current culture. All-day
            /// events show midnight of the date followed by the AllDay label.
            /// </summary>
            public string DateStart { get { return AllDay ? DateStartTime.Date.ToString("g") + " (" + GlobalStrings.AllDay + ")":DateStartTime.ToString("g"); } }
            public DateTime DateEndTime { get; set; }
            public string DateEnd { get { return AllDay ? DateEndTime.Date.ToString("g") + " (" + GlobalStrings.AllDay + ")" : DateEndTime.ToString("g"); } }
            public string Location { get; set; }
            public string TypeIcon { get; set; }
            public string RecIcon { get; set; }
            public string AttendeeCSV { get; set; }
            public string AlarmCSV { get; set; }
            public string[] Categories { get; set; }
            public string RecurringFrequency { get; set; }
            public TimeSpan ReminderTimeSpan { get; set; }
            /// <summary>
            /// This string is what the checkbox column and the actions use. A pipe inside the UID,
            /// owner or calendar name splits into more than three parts, and the actions then skip
            /// that row.
            /// </summary>
            public string MenuID { get { return string.Format("{0}|{1}|{2}", Guid, Owner, CalendarName); } }

            /// <summary>
            /// Sets the icons from the recurrence, copies the text fields, converts start and end
            /// into the user's time zone, and replaces the end with the series end for recurring
            /// events. The parsed event is also changed: its all-day flag is written back.
            /// </summary>
            public static CalInfo FromEvent(VCalendar vc, CalendarEvent evt, string owner, string calName, string friendlyName)
            {
                var result = new CalInfo();
                if (evt.RRule.Frequency != RecurringRule.FrequencyTypes.None) result.RecIcon = "recurring.gif";
                switch (evt.RRule.Frequency)
                {
                    case RecurringRule.FrequencyTypes.None:
                        // The icon is chosen by whole calendar days spanned, from date parts only.
                        // Example: Monday 10:00 to Monday 11:00 spans 0 s, giving the day icon.
                        // Monday to Wednesday spans 172800 s, giving upcoming. Five days gives the
                        // week icon, and seven or more gives the month icon.
                        TimeSpan ts = evt.DateEnd.Date - evt.DateStart.Date;
                        if (ts.TotalSeconds < 86400)
                            result.TypeIcon = "calendar-day.gif";
                        else if (ts.TotalSeconds >= 86400 && ts.TotalSeconds < 259200)
                            result.TypeIcon = "upcoming.gif";
                        else if (ts.TotalSeconds >= 259200 && ts.TotalSeconds < 604800)
                            result.TypeIcon = "calendar-week.gif";
                        else if (ts.TotalSeconds >= 604800)
                            result.TypeIcon = "calendar-month.gif";

                        break;
                    // The yearly kinds and Daily get the day icon, Weekly the week icon, and
                    // MonthNthDay and Monthly the month icon. Any frequency not listed leaves
                    // TypeIcon null.
                    case RecurringRule.FrequencyTypes.Yearly:
                    case RecurringRule.FrequencyTypes.YearNthDay:
                    case RecurringRule.FrequencyTypes.YearNthWeekday:
                        result.TypeIcon = "calendar-day.gif";
                        break;
                    case RecurringRule.FrequencyTypes.MonthNthDay:
                        result.TypeIcon = "calendar-month.gif";
                        break;
                    case RecurringRule.FrequencyTypes.Daily:
                        result.TypeIcon = "calendar-day.gif";
                        break;
                    case RecurringRule.FrequencyTypes.Weekly:
                        result.TypeIcon = "calendar-week.gif";
                        break;
                    case RecurringRule.FrequencyTypes.Monthly:
                        result.TypeIcon = "calendar-month.gif";
                        break;
                }

                result.Guid = evt.UID;
                result.Owner = owner;
                result.Subject = evt.Summary;
                result.Location = evt.Location;
                // The MAILTO: prefixes are stripped, leaving bare addresses in the attendee and
                // alarm lists.
                result.AttendeeCSV = evt.AttendeeCsv.ReplaceInvariant("MAILTO:", "");
                result.AlarmCSV = evt.AlarmCsv.ReplaceInvariant("MAILTO:", "");
                result.RecurringFrequency = evt.RecurringFrequency;
                // The sign is flipped, so a stored offset of -00:15:00 is shown as 00:15:00.
                result.ReminderTimeSpan = evt.ReminderTimeSpan.Negate();
                result.Categories = evt.Categories.SplitAndTrim(',');
                result.CalendarName = calName;
                result.FriendlyName = friendlyName;

                // Each end is adjusted with the user's time zone bias for its own date, so a start
                // and end on either side of a daylight saving change can get different biases.
                DateTime dateStart = vc.Adjust(evt.DateStart, RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(evt.DateStart.Date));
                DateTime dateEnd = vc.Adjust(evt.DateEnd, RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(evt.DateEnd.Date));

                if (evt.RRule.Frequency != RecurringRule.FrequencyTypes.None)
                {
                    // A year after 1900 is treated as a set Until, read as UTC, which becomes the
                    // series end. Otherwise the last date from GetDates, seeded with start plus
                    // duration, is used. An empty result leaves the single-occurrence end.
                    if (evt.RRule.Until.Year > 1900)
                        dateEnd = vc.Adjust(new DateTimeZone(evt.RRule.Until, "UTC"), RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(evt.RRule.Until));
                    else
                    {
                        var ends = evt.RRule.GetDates(dateStart.Add(evt.Duration));
                        if (ends.Length > 0)
                            dateEnd = ends.Last();
                    }
                }

                // Only for mismatched zones, where the adjusted span no longer equals the
                // duration, is one end rebuilt from the other. A UTC start with a LOCAL end gives
                // end = start + duration, and a LOCAL start with a UTC end gives start = end −
                // duration. Other zone pairs are left unchanged.
                if (dateEnd - dateStart != evt.Duration && evt.DateStart.TimeZone != evt.DateEnd.TimeZone)
                {
                    if (evt.DateStart.TimeZone.EqualsInvariant("UTC") && evt.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
                        dateEnd = dateStart.Add(evt.Duration);
                    else if (evt.DateStart.TimeZone.EqualsInvariant("LOCAL") && evt.DateEnd.TimeZone.EqualsInvariant("UTC"))
                        dateStart = dateEnd.Subtract(evt.Duration);
                }

                // This writes the all-day result back onto the parsed event, so the VCalendar
                // object passed in is modified.
                evt.XMicrosoftCdoAllDayEvent = evt.IsAllDay();

                result.AllDay = evt.IsAllDay();
                result.DateStartTime = dateStart;
                result.DateEndTime = dateEnd;
                return result;
            }
        }

        #region UI Methods

        /// <summary>
        /// The user's calendar selection and all-day option, stored in session. GetAllEvents and
        /// GetCalInfo read Calendars and ShowAllDay from it without a null check, so it must be set
        /// before the grid binds.
        /// </summary>
        public static RenbeRix.HelperClasses.Calendar.CalendarState AllCalendarSettings
        {
            get { return HttpContext.Current.Session["CalendarAllSettings"] as RenbeRix.HelperClasses.Calendar.CalendarState; }
            set { HttpContext.Current.Session["CalendarAllSettings"] = value; }
        }

        /// <summary>
        /// The first run for a session key sets the skin path, user and default sort "DateStart
        /// desc", and later runs keep any sort the user chose. The filters are copied on every
        /// request, so they always follow the current CalendarSettings.
        /// </summary>
        private void SetupMetadata()
        {
            CalendarAll.CalendarMetaData CMD = CalendarAll.GetCalendarMetaData(CalendarSettings.Guid);
            if (CMD.CurrentUser == null)
            {
                CMD.SkinPath = EvbeDex.Web.WebPath.VirtualSkinPath + Page.Theme + "/";
                CMD.CurrentUser = Global.CurrentUser;
                CMD.SortString = "DateStart desc";
            }
            CMD.ShowRecurring = CalendarSettings.ShowRecurring;
            CMD.ShowAllDay = CalendarSettings.ShowAllDay;
            CMD.Category = CalendarSettings.Category;
            CMD.SearchString = CalendarSettings.SearchString;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // SetupMetadata must run before GenerateGrid, because the grid's sort and filters are
            // read from that metadata.
            SetupMetadata();

            string sessionKey = CalendarSettings.Guid;
            
            CalendarAll.GenerateGrid(grdAllAppts, false, sessionKey);

            base.OnPreRender(e);
        }

        public void CreateContextMenu(EvbeDex.Web.WebControls.MenuItem btnEdit, EvbeDex.Web.WebControls.MenuItem btnDelete)
        {
            // Both items are made visible while CreateContext builds the menu from them, then both
            // are set back to the visibility btnEdit had before.
            bool vis = btnEdit.Visible;
            btnEdit.Visible = true;
            btnDelete.Visible = true;
            contextCalAll.CreateContext(grdAllAppts, new object[] { btnEdit, btnDelete });
            btnEdit.Visible = vis;
            btnDelete.Visible = vis;
        }

        /// <summary>
        /// Gets the metadata for a key or creates and stores it. The same instance comes back on
        /// later calls, so changes to its fields persist in session without storing it again.
        /// </summary>
        public static CalendarMetaData GetCalendarMetaData(string sessionKey)
        {
            var retVal = HttpContext.Current.Session["CalendarSection"+ sessionKey] as CalendarMetaData;
            if (retVal == null)
            {
                retVal = new CalendarMetaData();
                HttpContext.Current.Session["CalendarSection" + sessionKey] = retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds the columns and reloads a window of rows on every call. Start is VisibleRow −
        /// 50, clamped at 0, and end is VisibleRow + 75. Example: VisibleRow 20 gives rows 0 to 94.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid grdCal, bool isCallback, string sessionKey)
        {
            CalendarMetaData CMD = GetCalendarMetaData(sessionKey);

            //HACK: this is only set here because we're looking at a specific view and if we delete events,
            //  we want to clear what is checked because they are all deleted.
            if (HttpContext.Current.Session["CalendarViewDeleteClicked"] != null)
            {
                HttpContext.Current.Session.Remove("CalendarViewDeleteClicked");
                grdCal.ClearInternalCheckedRows();
            }
            // The sort is applied before the data is fetched, though the data arrives already
            // ordered by GetAllEvents using the same string.
            grdCal.SortString = CMD.SortString;

            grdCal.Columns.Clear();
            // The checkbox column comes first and is keyed on MenuID, which is what CheckedRows
            // and GetUids exchange.
            grdCal.AddColumn(new HGCheckBoxColumn("MenuID"));
            CalendarColumnFactory cf = new CalendarColumnFactory();
            grdCal.Columns.AddRange(cf.GenerateColumns());

            // {0}, {1} and {2} are filled from Guid, Owner and CalendarName, each URL-encoded. The
            // same column is the target of a row double-click.
            HGUrlColumn urlCol = new HGUrlColumn("Guid,Owner,CalendarName", EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?edit={0}&user={1}&mapped=true&cal={2}") { UrlEncode = true };

            grdCal.AddColumn(urlCol);
            grdCal.DoubleClickUrlColumn = urlCol;
            grdCal.DoubleClickCallback = "DoubleClick";

            // Might be doing a callback for newly loaded items in the grid.
            int start = grdCal.VisibleRow - 50;
            int end = grdCal.VisibleRow + 75;
            if (start < 0)
                start = 0;

            int virtualCount = 0;
            long chk;
            grdCal.DataSource = GetGridDataSource(sessionKey, out virtualCount, out chk, start, end);
            CMD.ApptCount = virtualCount;
            // GetGridDataSource sets the check value to 0 every time, so dirtyKey is always "0".
            grdCal.dirtyKey = chk.ToString();
            grdCal.SessionKey = sessionKey;

            // Names the service method and key the grid calls later to fetch more rows by this
            // session key.
            grdCal.WebService = typeof(Services.svcSuperHyperGrid).ToString() + ".GetData";
            grdCal.WebServiceKey = "frmCalendarAll";
            grdCal.StartRow = start;
            // StartRow is the window's offset and TotalRows the full filtered count, so the grid
            // can place the loaded rows within the whole list.
            grdCal.TotalRows = virtualCount;

            grdCal.DataBind();

            return grdCal;
        }

        /// <summary>
        /// Own calendars come from the mail settings' calendar views; shared ones are added only
        /// with enterprise functionality and at least Read access. A calendar is included only if
        /// AllCalendarSettings.Calendars maps its "cal|owner|id" key to true. Afterwards the whole
        /// list is sorted.
        /// </summary>
        private static List<CalInfo> GetAllEvents(CalendarMetaData CMD)
        {
            List<CalInfo> retVal = new List<CalInfo>();

            var usersCal = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            CalendarData cd = null;
            string searchname;
            var ownedCals = usersCal.CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar);
            foreach (var calview in ownedCals)
            {
                searchname = string.Format("cal|{0}|{1}", Global.CurrentUser.UserName, calview.UID);
                if (AllCalendarSettings.Calendars.ContainsKey(searchname) && AllCalendarSettings.Calendars[searchname])
                {
                    // The default calendar is loaded and labelled with an empty name instead of
                    // its view UID.
                    var uid = calview.IsDefault ? "" : calview.UID;
                    cd = RenbeRix.HelperClasses.Users.UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, uid);
                    if (cd != null)
                        GetCalInfo(CMD, retVal, cd, Global.CurrentUser.UserName, uid, calview.FriendlyName);
                }
            }

            if (LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                foreach (var share in RenbeRix.HelperClasses.Users.UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar))
                {
                    searchname = string.Format("cal|{0}|{1}", share.OwnerUsername, share.ItemID);
                    // The access check uses >=, so it depends on the ShareAccess values being
                    // ordered from least to most access.
                    if (AllCalendarSettings.Calendars.ContainsKey(searchname) && AllCalendarSettings.Calendars[searchname] && share.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read)
                    {
                        cd = null;
                        if (share.IsDomainResource)
                            cd = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, share.ItemID);
                        else
                            cd = RenbeRix.HelperClasses.Users.UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, share.OwnerUsername, share.ItemID == "Calendar_" ? "" : share.ItemID);

                        //In the case where someone calls show=all the outlook connector calls which creates 3 new calendars(main, contacts, tasks) with share names that we don't have passwords for in mapi
                        if (cd != null)
                            GetCalInfo(CMD, retVal, cd, share.OwnerUsername, share.ItemID == "Calendar_" ? "" : share.ItemID, share.FriendlyName);
                    }
                }
            }

            // Matched case-insensitively, so the stored default "DateStart desc" hits "datestart
            // desc". Any sort string not listed falls back to newest start first.
            switch (CMD.SortString.ToLowerInvariant())
            {
                case "subject desc":
                    return retVal.OrderByDescending(r => r.Subject).ToList();
                case "subject":
                    return retVal.OrderBy(r => r.Subject).ToList();
                case "datestart desc":
                    return retVal.OrderByDescending(r => r.DateStartTime).ToList();
                case "datestart":
                    return retVal.OrderBy(r => r.DateStartTime).ToList();
                case "dateend desc":
                    return retVal.OrderByDescending(r => r.DateEndTime).ToList();
                case "dateend":
                    return retVal.OrderBy(r => r.DateEndTime).ToList();
                case "recurringfrequency desc":
                    return retVal.OrderByDescending(r => r.RecurringFrequency).ToList();
                case "recurringfrequency":
                    return retVal.OrderBy(r => r.RecurringFrequency).ToList();
                case "friendlyname":
                    return retVal.OrderBy(r => r.FriendlyName).ToList();
                case "friendlyname desc":
                    return retVal.OrderByDescending(r => r.FriendlyName).ToList();
                default:
                    return retVal.OrderByDescending(r => r.DateStartTime).ToList();
            }
        }

        /// <summary>
        /// An event is kept if recurring events are allowed or it does not recur, and if all-day
        /// events are allowed or it isn't all-day. Note that recurrence reads CMD.ShowRecurring but
        /// the all-day check reads AllCalendarSettings.ShowAllDay. Events from the user's own
        /// calendar or marked Public are added directly; others need an Owner share from that
        /// owner.
        /// </summary>
        private static void GetCalInfo(CalendarMetaData CMD, List<CalInfo> retVal, CalendarData cd, string owner, string calendarName, string friendlyName)
        {
            if (cd == null)
                return;

            foreach (VCalendar vc in cd.ParsedEvents)
            {
                CalendarEvent evt = vc.GetMainEvent();
                if (evt != null)
                {
                    //only show regular events and don't show reoccurring events if the user doesn't want to
                    if (CMD.ShowRecurring || evt.RRule.Frequency == RecurringRule.FrequencyTypes.None)
                    {
                        //Don't filter them out all day events are true all day events of exactly 24 hours in length
                        if (AllCalendarSettings.ShowAllDay || !IsAllDayEvent(evt.DateStart.Date, evt.DateEnd.Date))
                        {
                            //always show our own calendars
                            if (owner == Global.CurrentUser.UserName || evt.Class == ClassTypes.Public)
                            {
                                try
                                {
                                    // A conversion error drops only that event, so the rest of the
                                    // calendar still appears.
                                    retVal.Add(CalInfo.FromEvent(vc, evt, owner, calendarName, friendlyName));
                                }
                                catch { }
                            }
                            else //else make sure they have full access
                            {
                                //when the frmCalendarAll.aspx page is called directly from a url with owners==all, then all the calendars are in session (see frmCalenderAll.aspx.cs)
                                //then a share was called that doesn't have caldav set up which means there will be a password issue when decrypting, but we don't want to fail - we just want to not show the share contents
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData share = RenbeRix.HelperClasses.Users.UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar && p.OwnerUsername == owner);
                                // The share picked is the first calendar share from this owner,
                                // whichever calendar it names.
                                if (share != null && share.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Owner) // this should always be the case, but check just to be safe
                                {
                                    retVal.Add(CalInfo.FromEvent(vc, evt, owner, calendarName, friendlyName));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds and filters the full list on every call, then returns rows from startRow up to
        /// but not including endRow. Example: 10 matches with 0..125 clamps endRow to 10 and
        /// returns all 10, while 5..8 gives Skip(5).Take(3), rows 5 to 7. virtualCount is always
        /// the full filtered count.
        /// </summary>
        public static List<CalInfo> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            lastUpdate = 0;
            List<CalInfo> evtCollection = new List<CalInfo>();
            var metaData = GetCalendarMetaData(sessionKey);
            List<CalInfo> retAppointments = GetAllEvents(metaData);

            foreach (CalInfo evt in retAppointments)
            {
                // With a search string set, an event is kept if its subject or its location
                // contains it.
                if (!metaData.SearchString.HasValue() || evt.Subject.ContainsInvariant(metaData.SearchString) || evt.Location.ContainsInvariant(metaData.SearchString))
                {
                    if (metaData.Category.HasValue())
                    {
                        // This sentinel value keeps only events with no categories. Any other
                        // value keeps events whose category list contains it exactly.
                        if (metaData.Category == "@@NOCATEGORY@@")
                        {
                            if (evt.Categories.Length != 0)
                                continue;
                        }
                        else if (!evt.Categories.Contains(metaData.Category))
                            continue;
                    }

                    evtCollection.Add(evt);
                }
            }

            virtualCount = evtCollection.Count;
            if (startRow < 0)
                startRow = 0;
            // Clamping endRow lets callers pass a large end, such as int.MaxValue, without Take
            // going past the list.
            if (endRow > evtCollection.Count)
                endRow = virtualCount;

            return evtCollection.Skip(startRow).Take(endRow - startRow).ToList();
        }
        #endregion
    }
}
