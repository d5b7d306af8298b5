/*
 * Maps a user's calendar events, stored as iCalendar text, to and from the key/value application
 * data that a sync client exchanges. The event list is fetched once from the remote wrapper into a
 * cache. Reads, adds, updates and deletes all work on that cached list, and SaveItems writes it
 * back. Outgoing items are parsed from each event's text by FillApplicationData; incoming changes
 * are turned into a fresh event by AppDataToEvent and reserialized by GetCalendarData. Date
 * filtering parses each event once and caches its start time and recurrence flag on the event
 * record, so later passes can skip parsing. A separate static path builds meeting-request fields
 * from an already parsed calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using EvbeDex.ActiveSync.Converters;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using EvbeDex.Common.TimeZone;
using RRule = EvbeDex.Standards.Calendaring.RecurringRule;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Calendar handler built on SyncBase; its overrides list, filter, read, add, update and delete
    /// items against one cached event list.
    /// </summary>
    public class SyncCalendar : SyncBase
    {
        public SyncCalendar(ActiveSyncFolder folder) :
            base(folder)
        { }

        #region Data Members
        /// <summary>
        /// Cached event list, null until CalendarData first loads it. SaveItems writes this same
        /// object back, so edits made through CalendarData.Events are what get saved.
        /// </summary>
        private CalendarData _cdCache = null;

        private CalendarData CalendarData
        {
            get
            {
                // Loads only for the folder whose path is a single backslash; for any other path
                // the cache stays null and null is returned. After the first load the same object
                // is returned, so changes to its Events list persist for the handler's lifetime.
                if (_cdCache == null && Folder.Path == "\\")
                    _cdCache = RenbeRix.HelperClasses.RemoteWrapper.GetCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, string.Empty);

                return _cdCache;
            }
        }

        #endregion

        /// <summary>
        /// Removes items whose events fall outside the client's date filter from smSyncItems, which
        /// is passed by ref so the caller sees the removal. Returns, keyed by server id, the mapped
        /// items that share those guids so they can be handled as soft deleted. If two mapped items
        /// share a server id, the later one wins.
        /// </summary>
        protected override Dictionary<string, SyncMetaItem> FilterAndGetSoftDeletedItems(ref Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            Dictionary<string, SyncMetaItem> softDeleted = new Dictionary<string, SyncMetaItem>();
            // Iterates a copy of the values because removing from a Dictionary while enumerating
            // it throws InvalidOperationException.
            List<SyncMetaItem> items = new List<SyncMetaItem>(smSyncItems.Values);
            foreach (SyncMetaItem item in items)
            {
                if (!IsInFilterRange(item))
                {
                    smSyncItems.Remove(item.itemGuid);
                    // Scans every mapped item for each out-of-range item; more than one mapped
                    // entry may match the same guid.
                    foreach (SyncMetaItem mappedItem in mappedItems.Values)
                        if (mappedItem.itemGuid == item.itemGuid)
                        {
                            softDeleted[mappedItem.serverId] = mappedItem;
                        }
                }
            }

            // IsInFilterRange sets needsToSave after caching a start time and recurrence flag on
            // an event; saving here persists those values so the next pass can skip parsing.
            if (needsToSave)
                SaveItems();

            return softDeleted;
        }

        /// <summary>
        /// Set by IsInFilterRange once it has written cached fields onto an event record.
        /// </summary>
        private bool needsToSave = false;
        /// <summary>
        /// Decides whether an event lies within the filter window. Recurring events always count as
        /// in range; single events count only if their start is strictly after the filter date. The
        /// result inputs are cached in cachedRecurring (0 or 1) and cachedStartTime. A value of -1
        /// or DateTime.MinValue means not yet cached, and both fields must be set before the cache
        /// is used.
        /// </summary>
        private bool IsInFilterRange(SyncMetaItem item)
        {
            // No date limit, so the lookup and parse are skipped entirely.
            if (Options.FilterType == FilterType.All)
                return true;

            CalendarEventData evt = GetCalendar(item.itemGuid);
            DateTime filterFrom = GetFilterDate();

            // Cached path. Example: with cachedRecurring 0, a start three days ago and a OneWeek
            // filter (now minus 7 days), the start is after the bound, so the event is in range.
            if (evt.cachedRecurring != -1 && evt.cachedStartTime != DateTime.MinValue)
            {
                if (evt.cachedRecurring == 1)
                    return true;

                if (evt.cachedStartTime > filterFrom)
                    return true;

                return false;
            }

            // Uncached path: the stored text is parsed. A calendar with no events is out of range
            // and nothing is cached, so it is parsed again on the next pass.
            VCalendar calendar = VCalendar.Parse(evt.Data);
            if (calendar.EventList.Count == 0)
                return false;

            Event appt = calendar.EventList[0];
            // The start is taken through Adjust with a zero offset, and that value is both
            // compared and cached.
            DateTime startTime = calendar.Adjust(appt.DateStart, new TimeSpan());

            needsToSave = true;
            // Records the outcome on the event record, which is the same object held in the cached
            // list, and flags the collection for saving.
            evt.cachedRecurring = appt.RRule.Frequency == RRule.FrequencyTypes.None ? 0 : 1;
            evt.cachedStartTime = startTime;

            if (appt.RRule.Frequency != RRule.FrequencyTypes.None || startTime > filterFrom)
                return true;

            return false;
        }

        /// <summary>
        /// Lower bound of the filter window, counted back from the current UTC time. A FilterType
        /// not listed keeps the 365-day default; All gives DateTime.MinValue so every start
        /// compares after it. Example: ThreeMonths subtracts 93 days, treating each month as 31
        /// days.
        /// </summary>
        private DateTime GetFilterDate()
        {
            TimeSpan range = TimeSpan.FromDays(365);
            switch (Options.FilterType)
            {
                case FilterType.All: return DateTime.MinValue;
                case FilterType.LastDay: range = TimeSpan.FromDays(1); break;
                case FilterType.ThreeDays: range = TimeSpan.FromDays(3); break;
                case FilterType.OneWeek: range = TimeSpan.FromDays(7); break;
                case FilterType.TwoWeeks: range = TimeSpan.FromDays(14); break;
                case FilterType.OneMonth: range = TimeSpan.FromDays(31); break;
                case FilterType.ThreeMonths: range = TimeSpan.FromDays(93); break;
                case FilterType.SixMonths: range = TimeSpan.FromDays(186); break;
            }

            return DateTime.UtcNow.Subtract(range);
        }

        /// <summary>
        /// Creates one sync entry per cached event, keyed by UID and using the UID as both item
        /// guid and server id; the last-modified time is stored in DateTime.ToBinary form. Events
        /// sharing a UID collapse to the last one.
        /// </summary>
        protected override Dictionary<string, SyncMetaItem> GetSMSyncItems()
        {
            Dictionary<string, SyncMetaItem> items = new Dictionary<string, SyncMetaItem>();
            foreach (CalendarEventData ced in CalendarData.Events)
            {
                items[ced.UID] = new SyncMetaItem() { itemGuid = ced.UID, serverId = ced.UID, lastUpdateUtc = ced.LastModifiedUTC.ToBinary(), collectionId = Folder.ServerId };
            }
            return items;
        }

        /// <summary>
        /// Fills ad from one stored event: parses its text, uses only the first event, and adds
        /// fields, body, attendees and recurrence. Any exception is swallowed, leaving ad with the
        /// fields added so far, and a calendar with no events leaves ad untouched. ad may be set to
        /// null for a yearly rule it cannot express, which callers must check.
        /// </summary>
        public static void FillApplicationData(CalendarEventData cd, ref SyncApplicationData ad, VersionHandlerBase Handler, SyncOptions Options, string itemGuid)
        {
            try
            {
                VCalendar calendar = VCalendar.Parse(cd.Data);
                if (calendar.EventList.Count == 0)
                    return;

                Event appt = calendar.EventList[0];
                // All-day when the event carries the all-day flag, or when start and end both fall
                // on midnight and the end is a later day. Example: 00:00 to 00:00 the next day
                // qualifies; 00:00 to 12:00 the same day does not.
                bool allDayEvent = appt.XMicrosoftCdoAllDayEvent || (appt.DateStart.Date.TimeOfDay == new TimeSpan(0, 0, 0) && appt.DateEnd.Date.TimeOfDay == new TimeSpan(0, 0, 0) && appt.DateEnd.Date > appt.DateStart.Date);

                bool hasReminder = false;
                int reminderMins = 0;
                // Default timed strings; the all-day branch below replaces them.
                string dateStart = GetDate(calendar.Adjust(appt.DateStart, new TimeSpan()));
                string dateEnd = GetDate(calendar.Adjust(appt.DateEnd, new TimeSpan()));
                // All-day dates are rounded to a day start, shifted by the user's bias for that
                // day, then labelled UTC. Example: with a two-hour bias, local midnight becomes
                // 22:00 of the previous day with a Z suffix. Start and end each get their own bias
                // lookup, so a daylight saving change between them is reflected.
                if (allDayEvent)
                {
                    TimeSpan bias = RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(Handler.User, appt.DateStart.Date);
                    DateTime start = RoundDate(appt.DateStart.Date);
                    dateStart = GetDate(new DateTimeZone(start.Subtract(bias), "UTC"));

                    bias = RenbeRix.HelperClasses.UserInformation.GetUserTimeZoneBias(Handler.User, appt.DateEnd.Date);
                    DateTime end = RoundDate(appt.DateEnd.Date);
                    dateEnd = GetDate(new DateTimeZone(end.Subtract(bias), "UTC"));
                }

                // Only the first alarm is read. Its relative trigger is taken as an absolute count
                // of minutes, so a trigger of -15 minutes gives 15; a result of zero is not sent.
                if (appt.AlarmList.Count > 0 && appt.AlarmList[0] != null)
                {
                    hasReminder = true;
                    reminderMins = (int)Math.Abs(appt.AlarmList[0].Trigger.Relative.TotalMinutes);
                }

                // The time zone comes from the user's settings index, not from the event; an
                // unknown index yields null and the TimeZone field is left out.
                string timeZone = GetTimeZone(Handler.UserSettings.timeZoneIndex);

                // Keeps the caller's guid when it has a value; otherwise a new guid in 32-digit
                // hex form without hyphens is used.
                AddField("UID", (itemGuid.HasValue() ? itemGuid : Guid.NewGuid().ToString("n")), ref ad);
                AddField("Subject", appt.Summary, ref ad);
                if (timeZone.HasValue())
                    AddField("TimeZone", timeZone, ref ad);
                // A time stamp in year 1 means none was parsed, so the start string is sent as
                // DTStamp instead.
                if (appt.TimeStamp.Date.Year != 1)
                    AddField("DTStamp", GetDate(appt.TimeStamp), ref ad);
                else
                    AddField("DTStamp", dateStart, ref ad);
                AddField("StartTime", dateStart, ref ad);
                AddField("EndTime", dateEnd, ref ad);
                if (appt.OrganizedBy.CommonName.HasValue())
                    AddField("Organizer_Name", appt.OrganizedBy.CommonName, ref ad);
                if (appt.OrganizedBy.Address.HasValue())
                {
                    string addr = appt.OrganizedBy.Address;
                    // Strips a leading MAILTO: prefix, which is seven characters long.
                    if (addr.StartsWithInvariant("MAILTO:"))
                        addr = addr.Substring(7);
                    AddField("Organizer_Email", addr, ref ad);
                }
                AddField("Location", appt.Location, ref ad);
                if (allDayEvent)
                    AddField("AllDayEvent", "1", ref ad);
                if (hasReminder && reminderMins != 0)
                    AddField("Reminder_MinsBefore", reminderMins.ToString(), ref ad);

                // The body is sent as plain text with line endings normalized to CRLF: bare CR is
                // removed first, then each LF becomes CRLF, so both "a\r\nb" and "a\nb" end as
                // "a\r\nb".
                if (appt.Description.HasValue())
                {
                    ad.Body = new SyncBody();
                    ad.Body.Data = appt.Description.Replace("\r", "").Replace("\n", "\r\n");
                    // The estimated size is the full length before any truncation.
                    ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                    ad.Body.Truncated = false;
                    ad.Body.Type = BodyType.PlainText;
                    ad.Body.NativeBodyType = BodyType.PlainText;

                    if (Options.BodyPreferences.ContainsKey(BodyType.PlainText))
                    {
                        BodyPreference pref = Options.BodyPreferences[BodyType.PlainText];
                        // A positive TruncationSize cuts the text. Example: a size of 100 and 250
                        // characters keeps the first 100 and sets Truncated. Zero or less means no
                        // limit.
                        if (pref.TruncationSize > 0 && ad.Body.Data.Length > pref.TruncationSize)
                        {
                            ad.Body.Data = ad.Body.Data.Substring(0, pref.TruncationSize);
                            ad.Body.Truncated = true;
                        }
                    }
                }

                // Each attendee is sent as optional and accepted, with a MAILTO:-free address. The
                // name is upper-cased and, if empty, falls back to the address.
                foreach (EvbeDex.Standards.Calendaring.Attendee attendee in appt.AttendeeList)
                {
                    Attendee syncAttendee = new Attendee() { AttendeeType = AttendeeType.Optional, AttendeeStatus = AttendeeStatus.Accepted };
                    syncAttendee.Email = attendee.Address;
                    if (syncAttendee.Email.StartsWithInvariant("MAILTO:"))
                        syncAttendee.Email = syncAttendee.Email.Substring(7);
                    syncAttendee.Name = attendee.CommonName != null ? attendee.CommonName.ToUpperInvariant() : attendee.CommonName;
                    if (syncAttendee.Name.IsNullOrEmpty())
                        syncAttendee.Name = syncAttendee.Email;
                    ad.Attendees.Add(syncAttendee);
                }

                // BusyStatus is the numeric value of the event's Busy enum. Sensitivity and
                // MeetingStatus come from the stored record rather than the text, and are sent
                // only when set.
                AddField("BusyStatus", ((int)appt.Busy).ToString(), ref ad);
                if (cd.SensitivityType.HasValue)
                    AddField("Sensitivity", ((int)cd.SensitivityType).ToString(), ref ad);
                if (cd.MeetingStatus.HasValue)
                    AddField("MeetingStatus", ((int)cd.MeetingStatus).ToString(), ref ad);

                // Rules with a set position are not converted, so such events go out with no
                // recurrence.
                bool ev_is_recurring = appt.RRule.Frequency != RRule.FrequencyTypes.None;
                if (ev_is_recurring && appt.RRule.SetPos == null)
                {
                    ad.Recurrence = new Recurrence();
                    ad.Recurrence.DayOfWeek = GetDaysOfWeek(appt.RRule.Days);
                    ad.Recurrence.Interval = appt.RRule.Interval;
                    ad.Recurrence.Occurrences = appt.RRule.Count;
                    // Only the first month day and the first month are used; an empty Months array
                    // takes the start date's month.
                    if (appt.RRule.MonthDays != null)
                        ad.Recurrence.DayOfMonth = appt.RRule.MonthDays[0];
                    if (appt.RRule.Months != null)
                        ad.Recurrence.MonthOfYear = (appt.RRule.Months.Length == 0 ? appt.DateStart.Date.Month : appt.RRule.Months[0]);

                    var until = appt.RRule.Until;
                    // An UNTIL that is exactly midnight is sent one second earlier, as 23:59:59 of
                    // the day before; other times are sent as stored. A rule with no Until keeps
                    // DateTime.MinValue and sends no field.
                    if(until.Date != DateTime.MinValue)
                        ad.Recurrence.Until = GetDate(until.TimeOfDay == TimeSpan.Zero ? until.AddSeconds(-1) : until);

                    // Frequencies not listed leave Type at its default value.
                    switch (appt.RRule.Frequency)
                    {
                        case RRule.FrequencyTypes.Daily:
                            ad.Recurrence.Type = RecurrenceType.Daily;
                            break;

                        case RRule.FrequencyTypes.Weekly:
                            ad.Recurrence.Type = RecurrenceType.Weekly;
                            break;

                        case RRule.FrequencyTypes.Monthly:
                            ad.Recurrence.Type = RecurrenceType.Monthly;
                            // A by-position weekday turns monthly into MonthlyOnX. Only the first
                            // such entry is used, and -1 (the last occurrence in iCalendar) is
                            // sent as 5.
                            if (appt.RRule.XthDays != null)
                            {
                                ad.Recurrence.Type = RecurrenceType.MonthlyOnX;
                                ad.Recurrence.WeekOfMonth = appt.RRule.XthDays[0].Occurence;
                                if (ad.Recurrence.WeekOfMonth == -1)
                                    ad.Recurrence.WeekOfMonth = 5;
                            }
                            break;

                        // Yearly rules take the start date's values for any missing interval, day
                        // or month.
                        case RRule.FrequencyTypes.Yearly:
                            ad.Recurrence.Type = RecurrenceType.Yearly;
                            if (ad.Recurrence.Interval == 0)
                                ad.Recurrence.Interval = 1;
                            if (ad.Recurrence.DayOfMonth == 0)
                                ad.Recurrence.DayOfMonth = appt.DateStart.Date.Day;
                            if (ad.Recurrence.MonthOfYear == 0)
                                ad.Recurrence.MonthOfYear = appt.DateStart.Date.Month;

                            if (appt.RRule.XthDays != null)
                            {
                                ad.Recurrence.Type = RecurrenceType.YearlyOnX;
                                ad.Recurrence.WeekOfMonth = appt.RRule.XthDays[0].Occurence;
                                if (ad.Recurrence.WeekOfMonth == -1)
                                    ad.Recurrence.WeekOfMonth = 5;
                            }
                            else
                            {
                                // If the day or month is still zero after those defaults, ad is
                                // set to null and filling stops, so the caller receives null.
                                if (ad.Recurrence.DayOfMonth == 0 || ad.Recurrence.MonthOfYear == 0)
                                { //Bad data
                                    ad = null;
                                    return;
                                }
                            }
                            break;
                    }
                }

                // Categories are split on commas and trimmed.
                if (appt.Categories.Length > 0)
                    ad.Categories = appt.Categories.SplitAndTrim(',');
            }
            catch
            { }
        }

        /// <summary>
        /// Fills ad for a meeting request from an already parsed calendar, using its first event.
        /// Unlike FillApplicationData, it formats dates with GetDate2, sets MessageClass from the
        /// method or status, and builds a GlobalObjId from the UID. It also converts any
        /// recurrence, including set-position rules. Exceptions are not caught here.
        /// </summary>
        public static void FillApplicationDataForMeetingRequest(EvbeDex.Standards.Calendaring.VCalendar vc, ref SyncApplicationData ad, VersionHandlerBase Handler, SyncOptions Options, ref string MessageClass)
        {
            if (vc.EventList.Count == 0)
                return;

            Event appt = vc.EventList[0];
            // Uses the same all-day test as FillApplicationData, but no bias adjustment follows;
            // the dates go out as Adjust returns them.
            bool allDayEvent = appt.XMicrosoftCdoAllDayEvent || (appt.DateStart.Date.TimeOfDay == new TimeSpan(0, 0, 0) && appt.DateEnd.Date.TimeOfDay == new TimeSpan(0, 0, 0) && appt.DateEnd.Date > appt.DateStart.Date);


            string dateStart = GetDate2(vc.Adjust(appt.DateStart, new TimeSpan()));
            string dateEnd = GetDate2(vc.Adjust(appt.DateEnd, new TimeSpan()));

            bool hasReminder = false;
            int reminderMins = 0;

            if (appt.AlarmList.Count > 0 && appt.AlarmList[0] != null)
            {
                hasReminder = true;
                reminderMins = (int)Math.Abs(appt.AlarmList[0].Trigger.Relative.TotalMinutes);
            }

            bool ev_is_recurring = appt.RRule.Frequency != RRule.FrequencyTypes.None;

            // A cancelled status or a CANCEL method marks a cancellation; an Accept method marks a
            // positive response; otherwise MessageClass keeps the caller's value.
            if (appt.Status == EvbeDex.Standards.Calendaring.EventStatus.Cancelled || vc.Method == MethodTypes.CANCEL)
                MessageClass = "IPM.Schedule.Meeting.Canceled";

            else if (vc.Method == MethodTypes.Accept)
                MessageClass = "IPM.Schedule.Meeting.Resp.Pos";

            // Opaque maps to 0 and Transparent to 1; any other value adds no field.
            if (appt.Transparent == EvbeDex.Standards.Calendaring.Transparencies.Opaque)
                AddField("IntDBusyStatus", "0", ref ad);
            else if (appt.Transparent == EvbeDex.Standards.Calendaring.Transparencies.Transparent)
                AddField("IntDBusyStatus", "1", ref ad);

            // Added only when true, so the value written is always 1.
            if (allDayEvent)
                AddField("AllDayEvent", allDayEvent ? "1" : "0", ref ad);
            AddField("StartTime", dateStart, ref ad);
            if (appt.TimeStamp.Date.Year != 1)
                AddField("DTStamp", GetDate2(appt.TimeStamp), ref ad);
            else
                AddField("DTStamp", dateStart, ref ad);
            AddField("EndTime", dateEnd, ref ad);
            AddField("InstanceType", ev_is_recurring ? "1" : "0", ref ad);
            AddField("Location", appt.Location, ref ad);
            
            if(appt.OrganizedBy != null && appt.OrganizedBy.Address.HasValue())
                AddField("Organizer", appt.OrganizedBy.Address.ReplaceInvariant("MAILTO:", ""), ref ad);
            
            // ResponseRequested and Sensitivity are fixed values here. The reminder is sent
            // whenever the first alarm exists, without the nonzero check used in
            // FillApplicationData.
            AddField("ResponseRequested", "1", ref ad);
            if (hasReminder)
                AddField("Reminder_MinsBefore", reminderMins.ToString(), ref ad);
            AddField("Sensitivity", "0", ref ad);

            string timeZone = GetTimeZone(Handler.UserSettings.timeZoneIndex);
            if (timeZone.HasValue())
                AddField("TimeZone", timeZone, ref ad);

            // Builds a binary object id: a fixed run of nine Int32 values, the UID's length, the
            // ASCII marker vCal-Uid, an Int32 of 1, then the UID's ASCII bytes, all
            // Base64-encoded. BinaryWriter writes each Int32 as four little-endian bytes. ASCII
            // encoding turns non-ASCII characters in the UID into '?'.
            string guid = appt.UID;
            using (MemoryStream ms = new MemoryStream())
            {
                using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms))
                {
                    bw.Write((Int32)0x04);
                    bw.Write((Int32)0x00E00082);
                    bw.Write((Int32)0x10B7C574);
                    bw.Write((Int32)0x08E0821A);
                    bw.Write((Int32)0);
                    bw.Write((Int32)0);
                    bw.Write((Int32)0);
                    bw.Write((Int32)0);
                    bw.Write((Int32)0);
                    bw.Write(guid.Length);
                    bw.Write(System.Text.Encoding.ASCII.GetBytes("vCal-Uid"));
                    bw.Write((Int32)1);
                    bw.Write(System.Text.Encoding.ASCII.GetBytes(guid));
                }
                // ToArray is read after the writer is disposed; MemoryStream.ToArray still returns
                // the contents once the stream is closed.
                AddField("GlobalObjId", System.Convert.ToBase64String(ms.ToArray()), ref ad);
            }

            // The body goes out as stored, with no line-ending change, and uses the same
            // truncation rule as FillApplicationData.
            if (appt.Description.HasValue())
            {
                ad.Body = new SyncBody();
                ad.Body.Data = appt.Description;
                ad.Body.EstimatedDataSize = (uint)appt.Description.Length;
                ad.Body.Truncated = false;
                ad.Body.Type = BodyType.PlainText;
                ad.Body.NativeBodyType = BodyType.PlainText;

                if (Options.BodyPreferences.ContainsKey(BodyType.PlainText))
                {
                    BodyPreference pref = Options.BodyPreferences[BodyType.PlainText];
                    if (pref.TruncationSize > 0 && ad.Body.Data.Length > pref.TruncationSize)
                    {
                        ad.Body.Data = ad.Body.Data.Substring(0, pref.TruncationSize);
                        ad.Body.Truncated = true;
                    }
                }
            }

            // Attendees are sent as optional and not yet responded; an empty name falls back to
            // the upper-cased address.
            foreach (EvbeDex.Standards.Calendaring.Attendee attendee in appt.AttendeeList)
            {
                Attendee syncAttendee = new Attendee() { AttendeeType = AttendeeType.Optional, AttendeeStatus = AttendeeStatus.NotResponded };
                syncAttendee.Email = attendee.Address;
                if (syncAttendee.Email.StartsWithInvariant("MAILTO:"))
                    syncAttendee.Email = syncAttendee.Email.Substring(7);
                syncAttendee.Name = attendee.CommonName != null ? attendee.CommonName.ToUpperInvariant() : attendee.CommonName;
                if (syncAttendee.Name.IsNullOrEmpty())
                    syncAttendee.Name = syncAttendee.Email.ToUpperInvariant();
                ad.Attendees.Add(syncAttendee);
            }

            // Every recurring rule is converted here, with no yearly defaults and no bad-data
            // check.
            if (ev_is_recurring)
            {
                ad.Recurrence = new Recurrence();
                ad.Recurrence.DayOfWeek = GetDaysOfWeek(appt.RRule.Days);
                ad.Recurrence.Interval = appt.RRule.Interval;
                ad.Recurrence.Occurrences = appt.RRule.Count;
                if (appt.RRule.MonthDays != null)
                    ad.Recurrence.DayOfMonth = appt.RRule.MonthDays[0];
                if (appt.RRule.Months != null)
                    ad.Recurrence.MonthOfYear = appt.RRule.Months[0];

                var until = appt.RRule.Until;
                // Same UNTIL rule as FillApplicationData: a midnight until goes out as 23:59:59 of
                // the day before.
                if (until.Date != DateTime.MinValue)
                    ad.Recurrence.Until = GetDate2(until.TimeOfDay == TimeSpan.Zero ? until.AddSeconds(-1) : until);

                switch (appt.RRule.Frequency)
                {
                    case RRule.FrequencyTypes.Daily:
                        ad.Recurrence.Type = RecurrenceType.Daily;
                        break;

                    case RRule.FrequencyTypes.Weekly:
                        ad.Recurrence.Type = RecurrenceType.Weekly;
                        break;

                    case RRule.FrequencyTypes.Monthly:
                        ad.Recurrence.Type = RecurrenceType.Monthly;

                        // An occurrence of -1 (last in the month) is sent as 5, as in
                        // FillApplicationData.
                        if (appt.RRule.XthDays != null)
                        {
                            ad.Recurrence.Type = RecurrenceType.MonthlyOnX;
                            ad.Recurrence.WeekOfMonth = appt.RRule.XthDays[0].Occurence;
                            if (ad.Recurrence.WeekOfMonth == -1)
                                ad.Recurrence.WeekOfMonth = 5;
                        }
                        break;

                    case RRule.FrequencyTypes.Yearly:
                        ad.Recurrence.Type = RecurrenceType.Yearly;

                        if (appt.RRule.XthDays != null)
                        {
                            ad.Recurrence.Type = RecurrenceType.YearlyOnX;
                            ad.Recurrence.WeekOfMonth = appt.RRule.XthDays[0].Occurence;
                            if (ad.Recurrence.WeekOfMonth == -1)
                                ad.Recurrence.WeekOfMonth = 5;
                        }
                        break;
                }
            }

            if (appt.Categories.Length > 0)
                ad.Categories = appt.Categories.SplitAndTrim(',');
        }

        /// <summary>
        /// Returns null when no cached event has the item's guid. Because FillApplicationData takes
        /// ad by ref, the result can also come back null for a rejected yearly rule.
        /// </summary>
        public override SyncApplicationData GetApplicationData(SyncMetaItem item, bool isUpdate, bool isFetch)
        {
            SyncApplicationData ad = new SyncApplicationData();
            ad.PrimaryNamespace = "Calendar";

            CalendarEventData cd = GetCalendar(item.itemGuid);
            if (cd == null)
                return null;

            FillApplicationData(cd, ref ad, Handler, Options, item.itemGuid);
            return ad;
        }

        /// <summary>
        /// Looks up the user's time zone by index in the default table, which is imported again on
        /// every call, and serializes its biases and daylight and standard transition rules with
        /// ToB64String. Each pattern's WeekNumber goes into the date's day member.
        /// </summary>
        static string GetTimeZone(int tzindex)
        {
            var timeZones = TimeZoneImporter.ImportDefaults();
            var tz = timeZones.FirstOrDefault(tzi => tzi.Index == tzindex);
            if (tz == null)
                return null;

            var daylight = tz.DaylightPattern;
            var standard = tz.StandardPattern;
            var daylightBias = tz.UTCBiasDaylight;
            var standardBias = tz.UTCBiasStandard;

            // The nested initializers set members on the DaylightDate and StandardDate instances
            // the new TimeZone already holds; they do not assign new ones.
            TimeZone time_zone = new TimeZone()
            {
                Bias = tz.UTCBias,
                DaylightName = tz.DaylightName,
                StandardName = tz.StandardName,
                DaylightBias = daylightBias,
                StandardBias = standardBias,
                DaylightDate =
                {
                    day = daylight.WeekNumber,
                    dayofweek = daylight.DayOfWeek,
                    hour = daylight.Hour,
                    milliseconds = daylight.Millisecond,
                    minute = daylight.Minute,
                    month = daylight.Month,
                    second = daylight.Second,
                    year = daylight.Year
                },
                StandardDate =
                {
                    day = standard.WeekNumber,
                    dayofweek = standard.DayOfWeek,
                    hour = standard.Hour,
                    milliseconds = standard.Millisecond,
                    minute = standard.Minute,
                    month = standard.Month,
                    second = standard.Second,
                    year = standard.Year
                }
            };
            return time_zone.ToB64String();
        }

        /// <summary>
        /// Packs days into a bit mask, with bit n set for DayOfWeek value n (Sunday is 0). Example:
        /// Monday and Wednesday give 2 | 8 = 10. Null gives 0, and duplicate days do not change the
        /// result.
        /// </summary>
        static int GetDaysOfWeek(DayOfWeek[] days)
        {
            if (days == null)
                return 0;
            int day_mask = 0;
            foreach (DayOfWeek day in days)
                day_mask |= (1 << (int)day);
            return day_mask;
        }

        /// <summary>
        /// Unpacks a day mask. Example: 10 yields Monday then Wednesday. Bits above 64 are ignored,
        /// and the list is always in Sunday-to-Saturday order.
        /// </summary>
        static DayOfWeek[] GetDaysOfWeek(int mask)
        {
            List<DayOfWeek> list = new List<DayOfWeek>();
            if ((mask & 1) > 0)
                list.Add(DayOfWeek.Sunday);
            if ((mask & 2) > 0)
                list.Add(DayOfWeek.Monday);
            if ((mask & 4) > 0)
                list.Add(DayOfWeek.Tuesday);
            if ((mask & 8) > 0)
                list.Add(DayOfWeek.Wednesday);
            if ((mask & 16) > 0)
                list.Add(DayOfWeek.Thursday);
            if ((mask & 32) > 0)
                list.Add(DayOfWeek.Friday);
            if ((mask & 64) > 0)
                list.Add(DayOfWeek.Saturday);
            return list.ToArray();
        }

        /// <summary>
        /// Copies the value and returns true only when the key exists. Otherwise contactField keeps
        /// its previous value, so callers must check the result before using it.
        /// </summary>
        public bool GetField(string fieldName, ref string contactField, ref SyncApplicationData appData)
        {
            if (appData.keyVals.ContainsKey(fieldName))
            {
                contactField = appData.keyVals[fieldName];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the value only when HasValue passes, so an empty value neither adds the key nor
        /// overwrites an existing entry.
        /// </summary>
        static void AddField(string fieldName, string fieldValue, ref SyncApplicationData ad)
        {
            if (fieldValue.HasValue())
                ad.keyVals[fieldName] = fieldValue;
        }

        /// <summary>
        /// Example dateTimes:
        ///		20080411T160000Z
        ///		20080411T160000LOCAL
        ///		20080411
        /// </summary>
        public static DateTimeZone GetDate(string dateText)
        {
            // A T marks a date with a time. A trailing Z (any case) gives UTC; otherwise the text
            // must parse as yyyyMMdd HHmmss once the T becomes a space, and is labelled LOCAL.
            // Example: digits ending in T160000Z become 16:00:00 UTC. Without a T, hyphens are
            // removed and only the date is parsed, as LOCAL. ParseExact throws on any other
            // layout.
            if (dateText.Contains("T"))
            {
                if (dateText.EndsWith("Z", StringComparison.InvariantCultureIgnoreCase))
                    return new DateTimeZone(DateTime.ParseExact(dateText.Replace("T", " ").TrimEnd('Z'), "yyyyMMdd HHmmss", null), "UTC");
                else
                    return new DateTimeZone(DateTime.ParseExact(dateText.Replace("T", " "), "yyyyMMdd HHmmss", null), "LOCAL");
            }
            else
                return new DateTimeZone(DateTime.ParseExact(dateText.Replace("-", ""), "yyyyMMdd", null), "LOCAL");
        }

        /// <summary>
        /// Round the specified date to the nearest start of day.
        /// </summary>
        public static DateTime RoundDate(DateTime original)
        {
            // Hours is compared, so times up to 12:59 stay on the same day's midnight and times
            // from 13:00 move to the next midnight. Example: 12:45 stays; 22:00 moves forward.
            if (original.TimeOfDay.Hours > 12)
                return original.AddDays(1).Date;
            else
                return original.Date;
        }

        /// <summary>
        /// Formats a DateTimeZone or a DateTime with ToXmlDateTime; DateTime.MinValue or any other
        /// type gives an empty string. The DateTimeZone label is not used.
        /// </summary>
        public static string GetDate2(object date)
        {
            if (date is DateTimeZone)
                return (date as DateTimeZone).Date.ToXmlDateTime();
            else if (date is DateTime)
            {
                if ((DateTime)date == DateTime.MinValue)
                    return "";

                return ((DateTime)date).ToXmlDateTime();
            }
            return "";
        }

        /// <summary>
        /// Produces the compact form: the sortable yyyy-MM-ddTHH:mm:ss pattern with hyphens and
        /// colons removed, so 16:00:00 becomes T160000 after the date digits. A DateTimeZone gets Z
        /// only when labelled UTC; a plain DateTime always gets Z. MinValue and other types give an
        /// empty string.
        /// </summary>
        public static string GetDate(object date)
        {
            if (date is DateTimeZone)
                return (date as DateTimeZone).Date.ToString("s").Replace("-", "").Replace(":", "") + ((date as DateTimeZone).TimeZone == "UTC" ? "Z" : "");
            else if (date is DateTime)
            {
                if ((DateTime)date == DateTime.MinValue)
                    return "";

                return ((DateTime)date).ToString("s").Replace("-", "").Replace(":", "") + "Z";
            }
            return "";
        }

        /// <summary>
        /// Searches the cached events linearly by UID; the first match wins, and null is returned
        /// when none matches.
        /// </summary>
        private CalendarEventData GetCalendar(string guid)
        {
            foreach (CalendarEventData ced in CalendarData.Events)
            {
                if (ced.UID == guid)
                    return ced;
            }

            return null;
        }

        /// <summary>
        /// Removes the event from the cached list, reports the deletion by guid to the remote side,
        /// and drops the mapping. Returns ObjectNotFound, with nothing changed, if either the
        /// mapping or the event is missing.
        /// </summary>
        protected override SyncStatus DeleteItem(string serverId)
        {
            if (!MappedItems.ContainsKey(serverId))
                return SyncStatus.ObjectNotFound;

            SyncMetaItem item = MappedItems[serverId];
            CalendarEventData calendar = GetCalendar(item.itemGuid);
            if (calendar == null)
                return SyncStatus.ObjectNotFound;

            CalendarData.Events.Remove(calendar);
            RenbeRix.HelperClasses.RemoteWrapper.OnDeletedAppointments(Handler.User, Handler.User.EmailAddress, new List<string>() { item.itemGuid });
            MappedItems.Remove(serverId);

            return SyncStatus.Success;
        }

        /// <summary>
        /// Writes the whole cached event list back, including cached filter fields and in-memory
        /// adds, updates and removals.
        /// </summary>
        protected override void SaveItems()
        {
            RenbeRix.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Handler.User, Handler.User.domain, Handler.User.UserName, string.Empty, _cdCache);
        }

        /// <summary>
        /// Rebuilds calEventData's text from appData as a one-event calendar with method NONE. A
        /// description the client did not send is taken from the stored event, and the stored
        /// organizer wins whenever it has an address. Errors while reading the stored event are
        /// ignored; any other error sets calEventData to null, which callers report as a conversion
        /// error.
        /// </summary>
        private void GetCalendarData(SyncApplicationData appData, string suggestedGuid, ref CalendarEventData calEventData)
        {
            try
            {
                VCalendar calendar = new VCalendar();
                Event appt = AppDataToEvent(appData, suggestedGuid, calEventData);

                if (calEventData.Data.HasValue())
                {
                    VCalendar oldCal = VCalendar.Parse(calEventData.Data);
                    try
                    {
                        if (!appt.Description.HasValue() && oldCal.EventList.Count > 0 && oldCal.EventList[0].Description.HasValue())
                            appt.Description = oldCal.EventList[0].Description;

                        if (oldCal.EventList.Count > 0 && !string.IsNullOrWhiteSpace(oldCal.EventList[0].OrganizedBy.Address))
                            appt.OrganizedBy = oldCal.EventList[0].OrganizedBy;
                    }
                    catch
                    { }
                }

                calendar.EventList.Add(appt);
                calendar.Method = MethodTypes.NONE;
                calEventData.Data = calendar.ToString();
                // The UID is copied back so the record's id follows the event, whether it came
                // from suggestedGuid or the client's UID field.
                calEventData.UID = appt.UID;
            }
            catch
            {
                calEventData = null;
            }
        }

        /// <summary>
        /// Builds an event from the client's fields. suggestedGuid wins over a UID field, and
        /// fields missing from appData leave the event's defaults. Sensitivity and meeting status
        /// are written onto calEventData rather than the event, and unknown numbers leave them
        /// unchanged.
        /// </summary>
        private Event AppDataToEvent(SyncApplicationData appData, string suggestedGuid, CalendarEventData calEventData)
        {
            Event appt = new Event();
            // tmp is reused across GetField calls and is only read when the call returned true.
            string tmp = null;

            if (suggestedGuid.HasValue())
                appt.UID = suggestedGuid;
            else if (GetField("UID", ref tmp, ref appData))
                appt.UID = tmp;

            if (GetField("Subject", ref tmp, ref appData))
                appt.Summary = tmp;

            if (GetField("Location", ref tmp, ref appData))
                appt.Location = tmp;

            if (GetField("DTStamp", ref tmp, ref appData))
                appt.TimeStamp = GetDate(tmp);

            if (GetField("StartTime", ref tmp, ref appData))
                appt.DateStart = GetDate(tmp);

            if (GetField("EndTime", ref tmp, ref appData))
                appt.DateEnd = GetDate(tmp);

            if (appData.Categories != null)
                appt.Categories = appData.Categories.Join(",");

            int intVal;
            if (GetField("BusyStatus", ref tmp, ref appData))
                if (int.TryParse(tmp, out intVal))
                {
                    // 0 to 3 map to Free, Busy, OutOfOffice and Tentative; any other number
                    // becomes Busy. Free events are marked Transparent and all others Opaque.
                    switch (intVal)
                    {
                        case 0: appt.Busy = BusyStatus.Free; break;
                        case 1: appt.Busy = BusyStatus.Busy; break;
                        case 2: appt.Busy = BusyStatus.OutOfOffice; break;
                        case 3: appt.Busy = BusyStatus.Tentative; break;
                        default: appt.Busy = BusyStatus.Busy; break;
                    }

                    appt.Transparent = (appt.Busy == BusyStatus.Free ? Transparencies.Transparent : Transparencies.Opaque);
                }

            if (GetField("Sensitivity", ref tmp, ref appData))
                if (int.TryParse(tmp, out intVal))
                {
                    switch (intVal)
                    {
                        case (int)SensitivityTypes.Normal: calEventData.SensitivityType = SensitivityTypes.Normal; break;
                        case (int)SensitivityTypes.Confidential: calEventData.SensitivityType = SensitivityTypes.Confidential; break;
                        case (int)SensitivityTypes.Personal: calEventData.SensitivityType = SensitivityTypes.Personal; break;
                        case (int)SensitivityTypes.Private: calEventData.SensitivityType = SensitivityTypes.Private; break;
                    }
                }

            if (GetField("MeetingStatus", ref tmp, ref appData))
                if (int.TryParse(tmp, out intVal))
                {
                    switch (intVal)
                    {
                        case (int)MeetingStatus.MyMeeting: calEventData.MeetingStatus = MeetingStatus.MyMeeting; break;
                        case (int)MeetingStatus.Unset: calEventData.MeetingStatus = MeetingStatus.Unset; break;
                        case (int)MeetingStatus.Update: calEventData.MeetingStatus = MeetingStatus.Update; break;
                        case (int)MeetingStatus.AttendeeCancelled: calEventData.MeetingStatus = MeetingStatus.AttendeeCancelled; break;
                        case (int)MeetingStatus.Attending: calEventData.MeetingStatus = MeetingStatus.Attending; break;
                    }
                }

            // All-day items are snapped to day starts with RoundDate and labelled LOCAL. Example:
            // a start of 22:00 becomes the next midnight.
            if (GetField("AllDayEvent", ref tmp, ref appData) && tmp == "1")
            {
                appt.DateStart = new DateTimeZone(RoundDate(appt.DateStart.Date), "LOCAL");
                appt.DateEnd = new DateTimeZone(RoundDate(appt.DateEnd.Date), "LOCAL");
            }

            string name = null, email = null;
            bool foundName = GetField("Organizer_Name", ref name, ref appData);
            bool foundEmail = GetField("Organizer_Email", ref email, ref appData);

            // Either organizer field is enough to create an organizer; the missing one becomes an
            // empty string.
            if (foundEmail || foundName)
                appt.OrganizedBy = new Organizer() { CommonName = name ?? string.Empty, Address = email ?? string.Empty };

            // Recurrence
            if (appData.Recurrence != null)
            {
                // Zero means not set, so zero values are not copied into the rule.
                if (appData.Recurrence.DayOfMonth != 0)
                    appt.RRule.SetMonthDays(new int[] { appData.Recurrence.DayOfMonth });
                if (appData.Recurrence.MonthOfYear != 0)
                    appt.RRule.SetMonths(new int[] { appData.Recurrence.MonthOfYear });
                if (appData.Recurrence.DayOfWeek != 0)
                    appt.RRule.SetDays(GetDaysOfWeek(appData.Recurrence.DayOfWeek));
                if (appData.Recurrence.Interval != 0)
                    appt.RRule.Interval = appData.Recurrence.Interval;
                if (appData.Recurrence.Occurrences != 0)
                    appt.RRule.Count = appData.Recurrence.Occurrences;
                // Until is parsed with GetDate and only its DateTime part is kept; the UTC or
                // LOCAL label is dropped.
                if (appData.Recurrence.Until.HasValue())
                    appt.RRule.Until = GetDate(appData.Recurrence.Until).Date;

                // Monthly and MonthlyOnX both become a monthly rule, and Yearly and YearlyOnX a
                // yearly one; other types leave the frequency at its default.
                switch (appData.Recurrence.Type)
                {
                    case RecurrenceType.Daily:
                        appt.RRule.Frequency = RRule.FrequencyTypes.Daily;
                        break;

                    case RecurrenceType.Weekly:
                        appt.RRule.Frequency = RRule.FrequencyTypes.Weekly;
                        break;

                    case RecurrenceType.MonthlyOnX:
                    case RecurrenceType.Monthly:
                        appt.RRule.Frequency = RRule.FrequencyTypes.Monthly;
                        break;

                    case RecurrenceType.Yearly:
                    case RecurrenceType.YearlyOnX:
                        appt.RRule.Frequency = RRule.FrequencyTypes.Yearly;
                        break;
                }
            }

            // Attendees without an email are skipped; the rest are added as required participants
            // with upper-cased names.
            if (appData.Attendees != null && appData.Attendees.Count > 0)
            {
                foreach (Attendee attendee in appData.Attendees)
                    if (attendee.Email.HasValue())
                        appt.AttendeeList.Add(new EvbeDex.Standards.Calendaring.Attendee((attendee.Name ?? "").ToUpperInvariant(), RoleTypes.REQ_PARTICIPANT, attendee.Email));
            }

            // Reminder minutes are forced negative, so "15" and "-15" both give a trigger 15
            // minutes before. int.Parse throws on non-numeric text, which GetCalendarData's catch
            // turns into a null result.
            if (GetField("Reminder_MinsBefore", ref tmp, ref appData))
            {
                Alarm alarm = new Alarm();
                alarm.Action = "DISPLAY";
                alarm.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, -Math.Abs(int.Parse(tmp)), 0), false);
                alarm.Description = appt.Description;
                alarm.Summary = appt.Summary;
                appt.AlarmList.Add(alarm);
            }

            // An RTF body is Base64-decoded, decompressed and converted to plain text; any other
            // body type is stored as is.
            if (appData.Body != null && appData.Body.Data.HasValue())
            {
                if (appData.Body.Type == BodyType.RTF)
                    appt.Description = RenbeRix.HelperClasses.Utility.ConvertRTFtoPlainText(CompressedRTFConverter.DecompressRTFB64(appData.Body.Data));
                else
                    appt.Description = appData.Body.Data;
            }

            return appt;
        }

        /// <summary>
        /// Converts the new item, appends it to the cached list, and uses the event's UID as both
        /// server id and mapping key. Returns ConversionError, leaving the list unchanged, when
        /// conversion fails.
        /// </summary>
        protected override SyncStatus AddItem(SyncChange command)
        {
            CalendarEventData ced = new CalendarEventData();
            // Passing null as the suggested guid lets the client's UID field decide the event's
            // UID.
            GetCalendarData(command.ApplicationData, null, ref ced);
            if (ced == null)
                return SyncStatus.ConversionError;

            CalendarData.Events.Add(ced);

            command.ServerId = ced.UID;
            MappedItems[command.ServerId] = new SyncMetaItem() { collectionId = Collection.CollectionId, itemGuid = ced.UID, serverId = command.ServerId, lastUpdateUtc = ced.LastModifiedUTC.ToBinary() };

            return SyncStatus.Success;
        }

        /// <summary>
        /// Rewrites the stored event in place while keeping its UID, so the object already in the
        /// cached list carries the change. The sync entry's lastUpdateUtc is then set to the new
        /// modified time.
        /// </summary>
        protected override SyncStatus UpdateItem(SyncChange command)
        {
            SyncMetaItem item = MappedItems[command.ServerId];
            CalendarEventData calendar = GetCalendar(item.itemGuid);

            if (calendar == null)
                return SyncStatus.ObjectNotFound;

            // calendar is passed by ref and becomes null here on failure, but the list still holds
            // the original object.
            GetCalendarData(command.ApplicationData, calendar.UID, ref calendar);
            if (calendar == null)
                return SyncStatus.ConversionError;

            calendar.LastModifiedUTC = DateTime.UtcNow;
            item.lastUpdateUtc = calendar.LastModifiedUTC.ToBinary();

            return SyncStatus.Success;
        }
    }
}
