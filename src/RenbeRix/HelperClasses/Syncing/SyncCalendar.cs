using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// SyncML sync of the user's calendar (the default calendar): events as vCalendar or as SIF
    /// events (text/x-s4j-sife), stored as the calendar's iCalendar events.
    /// </summary>
    public class SyncCalendar : SyncBase
    {
        CalendarData _cdCache;

        public SyncCalendar(SyncML syncML, XmlDocument xmlRequest, string sourceUri)
            : base(syncML, xmlRequest, sourceUri)
        {
            UserSession.LastCalSyncTimeUTC = UserSession.DeviceSettings.LastCalSyncTimeUTC;
        }

        public override bool CommitChanges()
        {
            // Every change is saved as it is made.
            return true;
        }

        public override bool AddItem(object item)
        {
            return AddEvent(MemberData, item as Event);
        }

        public override object ParseItem(string itemData, string type, string SMGuid)
        {
            switch (type.ToLowerInvariant())
            {
                case "x-s4j-sife":
                case "text/x-s4j-sife":
                    return XmlToEvent(new XmlTextReader(new StringReader(itemData)) { XmlResolver = null }, SMGuid);
                default:
                    VCalendar vCal = VCalendar.Parse(itemData);
                    if (vCal.EventList.Count > 0)
                    {
                        Event evt = vCal.EventList[0];
                        // The event is kept under the server id it is mapped to.
                        evt.UID = SMGuid;
                        return evt;
                    }
                    break;
            }
            return new Event { UID = SMGuid };
        }

        public override GuidType SyncType()
        {
            return GuidType.calendar;
        }

        public override string ContentType()
        {
            if (UserSession.DeviceSettings.ClientStoreTransmissionMap.ContainsKey(sourceUri))
                return UserSession.DeviceSettings.ClientStoreTransmissionMap[sourceUri].Tx;
            return "text/x-vcalendar";
        }

        public override bool ItemExists(string SMGuid)
        {
            return GetEventData(MemberData, SMGuid) != null;
        }

        public override bool DeleteItem(string SMGuid)
        {
            return DeleteEvent(MemberData, SMGuid);
        }

        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentSyncTimeUTC;
        }

        public override void UpdateLastSyncTime()
        {
            UserSession.LastCalSyncTimeUTC = DateTime.UtcNow;
            UserSession.DeviceSettings.LastCalSyncTimeUTC = DateTime.UtcNow;
        }

        public override DateTime LastSyncTime()
        {
            return UserSession.LastCalSyncTimeUTC;
        }

        /// <summary>
        /// Events with the same summary, start and end are the same event.
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            Event evt = item as Event;
            List<object> matches = new List<object>();
            if (evt != null)
            {
                foreach (Event e in GetEvents(MemberData).Keys)
                {
                    if (e.Summary == evt.Summary && e.DateStart.Date == evt.DateStart.Date && e.DateEnd.Date == evt.DateEnd.Date)
                        matches.Add(e);
                }
            }
            match = matches.ToArray();
            return match.Length > 0;
        }

        public override string GetGuid(object item)
        {
            return (item as Event).UID;
        }

        public override bool ItemHasChanged(string guid)
        {
            if (_cdCache == null)
                _cdCache = RemoteWrapper.GetCalendarEvents(MemberData, MemberData.Domain, MemberData.UserName, "");
            foreach (CalendarEventData item in _cdCache.Events)
            {
                if (item.UID == guid)
                    return item.LastModifiedUTC > LastSyncTime() && item.LastModifiedUTC < CurrentSyncTime();
            }
            return false;
        }

        public override string ConvertItemToXml(object item)
        {
            switch (ContentType())
            {
                case "x-s4j-sife":
                case "text/x-s4j-sife":
                    return EventToXml(item as Event);
                default:
                    VCalendar vCal = new VCalendar();
                    vCal.EventList.Add(item as Event);
                    return vCal.ToString();
            }
        }

        public override Dictionary<object, DateTime> GetListOfItems()
        {
            return GetEvents(UserSession.MemberInfo);
        }

        #region Statics
        /// <summary>
        /// The user's events, each with the time its stored copy last changed.
        /// </summary>
        public static Dictionary<object, DateTime> GetEvents(UserData owner)
        {
            Dictionary<object, DateTime> list = new Dictionary<object, DateTime>();
            CalendarData data = RemoteWrapper.GetCalendarEvents(owner, owner.Domain, owner.UserName, "");
            foreach (CalendarEventData ced in data.Events)
            {
                VCalendar vCal = VCalendar.Parse(ced.Data);
                foreach (Event evt in vCal.EventList)
                    list[evt] = ced.LastModifiedUTC;
            }
            return list;
        }

        public static CalendarEventData GetEventData(UserData owner, string guid)
        {
            CalendarData data = RemoteWrapper.GetCalendarEvents(owner, owner.Domain, owner.UserName, "");
            foreach (CalendarEventData ced in data.Events)
            {
                if (ced.UID == guid)
                    return ced;
            }
            return null;
        }

        public static bool AddEvent(UserData owner, Event evt)
        {
            try
            {
                CalendarData data = RemoteWrapper.GetCalendarEvents(owner, owner.Domain, owner.UserName, "");
                VCalendar vCal = new VCalendar();
                vCal.Method = MethodTypes.PUBLISH;
                vCal.EventList.Add(evt);
                CalendarEventData ced = new CalendarEventData();
                ced.UID = evt.UID;
                ced.Data = vCal.ToString();
                data.Events.Add(ced);
                if (evt.Categories.HasValue())
                    SyncMisc.UpdateCategories(owner, evt.Categories);
                RemoteWrapper.UpdateCalendarEvents(owner, owner.Domain, owner.UserName, "", data, "SyncML");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DeleteEvent(UserData owner, string guid)
        {
            try
            {
                CalendarData data = RemoteWrapper.GetCalendarEvents(owner, owner.Domain, owner.UserName, "");
                foreach (CalendarEventData ced in data.Events)
                {
                    if (ced.UID == guid)
                    {
                        data.Events.Remove(ced);
                        break;
                    }
                }
                RemoteWrapper.UpdateCalendarEvents(owner, owner.Domain, owner.UserName, "", data, "SyncML");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The event as a SIF event: dates in the basic form (UTC with Z), the reminder in minutes
        /// before the start, the busy status and sensitivity as Outlook numbers.
        /// </summary>
        public static string EventToXml(Event evt)
        {
            bool allDay = evt.IsAllDay();
            int reminder = 0;
            if (evt.AlarmList.Count > 0 && evt.AlarmList[0].Trigger != null && !evt.AlarmList[0].Trigger.UseAbsolute)
                reminder = (int)evt.AlarmList[0].Trigger.Relative.Negate().TotalMinutes;

            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.WriteStartElement("appointment");
            writer.WriteElementString("SIFVersion", "1.0");
            writer.WriteElementString("Subject", evt.Summary);
            writer.WriteElementString("Body", evt.Description);
            writer.WriteElementString("Location", evt.Location);
            writer.WriteElementString("Categories", evt.Categories);
            writer.WriteElementString("AllDayEvent", allDay ? "1" : "0");
            writer.WriteElementString("Start", allDay ? evt.DateStart.Date.ToString("yyyy-MM-dd") : GetDate(evt.DateStart));
            writer.WriteElementString("End", allDay ? evt.DateEnd.Date.AddDays(-1).ToString("yyyy-MM-dd") : GetDate(evt.DateEnd));
            writer.WriteElementString("ReminderSet", evt.AlarmList.Count > 0 ? "1" : "0");
            writer.WriteElementString("ReminderMinutesBeforeStart", reminder.ToString());
            writer.WriteElementString("BusyStatus", ((int)evt.Busy).ToString());
            writer.WriteElementString("Sensitivity", evt.Class == ClassTypes.Private ? "2" : (evt.Class == ClassTypes.Confidential ? "3" : "0"));
            writer.WriteElementString("IsRecurring", "0");
            writer.WriteEndElement();
            return sw.ToString();
        }

        /// <summary>
        /// Reads a SIF event. An all-day event's End names its last day, so the stored end is the
        /// day after.
        /// </summary>
        public static Event XmlToEvent(XmlReader reader, string guid)
        {
            Event evt = new Event();
            evt.UID = guid;
            bool allDay = false;
            bool reminderSet = false;
            int reminderMinutes = 15;
            string start = "", end = "";
            string curField = string.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    curField = reader.Name.ToLowerInvariant();
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curField)
                    {
                        case "subject": evt.Summary = reader.Value; break;
                        case "body": evt.Description = reader.Value; break;
                        case "location": evt.Location = reader.Value; break;
                        case "categories": evt.Categories = reader.Value; break;
                        case "alldayevent": allDay = reader.Value == "1" || reader.Value.EqualsInvariant("true"); break;
                        case "start": start = reader.Value; break;
                        case "end": end = reader.Value; break;
                        case "reminderset": reminderSet = reader.Value == "1" || reader.Value.EqualsInvariant("true"); break;
                        case "reminderminutesbeforestart": int.TryParse(reader.Value, out reminderMinutes); break;
                        case "busystatus":
                            int busy;
                            if (int.TryParse(reader.Value, out busy) && Enum.IsDefined(typeof(BusyStatus), busy))
                                evt.Busy = (BusyStatus)busy;
                            break;
                        case "sensitivity":
                            evt.Class = reader.Value == "2" ? ClassTypes.Private : (reader.Value == "3" ? ClassTypes.Confidential : ClassTypes.Public);
                            break;
                    }
                }
            }

            if (start.HasValue())
                evt.SetDateStart(GetDate(start), !allDay);
            if (end.HasValue())
            {
                DateTimeZone endDate = GetDate(end);
                if (allDay)
                    endDate = new DateTimeZone(endDate.Date.Date.AddDays(1), endDate.TimeZone);
                evt.SetDateEnd(endDate, !allDay);
            }

            if (reminderSet)
            {
                Alarm al = new Alarm();
                al.Action = "DISPLAY";
                al.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, -reminderMinutes, 0), false);
                al.Description = evt.Description;
                al.Summary = evt.Summary;
                evt.AlarmList.Add(al);
            }
            return evt;
        }
        #endregion
    }
}
