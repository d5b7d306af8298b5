using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.Config;
using System.IO;

namespace RenbeRix.HelperClasses.Syncing
{
    public class SyncTask : SyncBase
    {
        /// <summary>
        /// The whole task collection, fetched on the first ItemHasChanged call and reused for later
        /// calls on this instance.
        /// </summary>
        TaskData _cdCache;
        /// <summary>
        /// This constructor inherits the constructor of SyncItem
        /// </summary>
        public SyncTask(SyncML syncML, XmlDocument xmlRequest, string sourceUri)
            : base(syncML, xmlRequest, sourceUri)
        {
            // Starts the session's task window from the value stored on the device settings;
            // UpdateLastSyncTime writes both places.
            UserSession.LastTaskSyncTimeUTC = UserSession.DeviceSettings.LastTaskSyncTimeUtc;
        }

        /// <summary>
        /// Return whether or not to commit the changes to the storebase
        /// </summary>
        public override bool CommitChanges()
        {
            // Always commit
            return true;
        }

        /// <summary>
        /// Add/Update Item
        /// </summary>
        public override bool AddItem(object item)
        {
            Todo task = item as Todo;
            return AddTask(MemberData, task);
        }
        /// <summary>
        /// Uses Clients Content-Format to Parse item data into a task
        /// </summary>
        public override object ParseItem(string itemData, string type, string SMGuid)
        {
            // Lowercased so that matching is case-insensitive; both spellings of the SIF task type
            // go to the XML parser.
            string iType = type.ToLowerInvariant();
            switch (iType)
            {
                case "x-s4j-sift":
                case "text/x-s4j-sift":
                    return XmlToTask(new XmlTextReader(new StringReader(itemData)) { XmlResolver = null }, SMGuid);
                case "text/x-vtodo":
                case "text/vtodo":
                case "todo":
                // Every other type, including unknown ones, is parsed as vCalendar text.
                default:
                    VCalendar vCal = VCalendar.Parse(itemData);
                    if (vCal.TodoList.Count > 0)
                    {
                        // The task is kept under the server id it is mapped to.
                        vCal.TodoList[0].UID = SMGuid;
                        return vCal.TodoList[0];
                    }
                    break;
            }
            return new Todo { UID = SMGuid };
        }

        /// <summary>
        /// Returns the storebase type (task,note,calendar, contact)
        /// </summary>
        public override GuidType SyncType()
        {
            return GuidType.task;
        }
        /// <summary>
        /// Returns the default transmission type
        /// </summary>
        public override string ContentType()
        {
            if (UserSession.DeviceSettings.ClientStoreTransmissionMap.ContainsKey(sourceUri))
                return UserSession.DeviceSettings.ClientStoreTransmissionMap[sourceUri].Tx;
            return "text/x-vtodo";
        }

        /// <summary>
        /// DBC Does item exist
        /// </summary>
        public override bool ItemExists(string SMGuid)
        {
            return SyncTask.TaskExists(MemberData, SMGuid);
        }
        /// <summary>
        /// DBC Delete Item
        /// </summary>
        public override bool DeleteItem(string SMGuid)
        {
            return SyncTask.DeleteTask(MemberData, SMGuid);
        }

        /// <summary>
        /// Variable for the 'current' time, on a syncml prospective 
        /// </summary>
        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentSyncTimeUTC;
        }

        /// <summary>
        /// Updates the last sync time to the current UTC time.
        /// </summary>
        public override void UpdateLastSyncTime()
        {
            UserSession.LastTaskSyncTimeUTC = DateTime.UtcNow;
            // Saved on the device settings as well so that the next session's constructor starts
            // its window from this time.
            UserSession.DeviceSettings.LastTaskSyncTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the last task sync time of the session
        /// </summary>
        public override DateTime LastSyncTime()
        {
            return UserSession.LastTaskSyncTimeUTC;
        }

        /// <summary>
        /// DBC Does object already exist (via: alert code 201)
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            Todo[] todos;
            bool retval = AlreadyExists(MemberData, item as Todo, out todos);
            match = todos;
            return retval;
        }

        /// <summary>
        /// Get's the item guid
        /// </summary>
        public override string GetGuid(object item)
        {
            Todo task = item as Todo;
            return task.UID;
        }

        /// <summary>
        /// Whether the item was modified between the last sync and the current sync
        /// </summary>
        public override bool ItemHasChanged(string guid)
        {
            if (_cdCache == null)
                _cdCache = RemoteWrapper.GetTasks(MemberData, MemberData.Domain, MemberData.UserName, "");
            foreach (TaskEventData item in _cdCache.Events)
            {
                if (item.UID == guid)
                {
                    if (item.LastModifiedUTC > LastSyncTime() && item.LastModifiedUTC < CurrentSyncTime())
                        return true;
                    return false;
                }
            }
            // An unknown UID counts as unchanged.
            return false;
        }

        /// <summary>
        /// Determines if a task already exists based on the task properties
        /// </summary>
        /// <param name="evt">The task to check</param>
        /// <param name="match">Any matching events</param>
        /// <returns>Whether or not the event already exists</returns>
        public static bool AlreadyExists(UserData noteOwner, Todo evt, out Todo[] match)
        {
            // Any exception during the fetch or parse yields an empty match and false, so a
            // failure reads as "no duplicate".
            try
            {
                List<Todo> matchingEvents = new List<Todo>();
                TaskData data = RemoteWrapper.GetTasks(noteOwner, noteOwner.Domain, noteOwner.UserName, "");
                // Parsed here so that ParsedEvents can be read below, as RequestTaskList and
                // RequestAllTaskItems also do.
                data.ParseAllEvents();

                foreach (VCalendar vCal in data.ParsedEvents)
                {
                    foreach (Todo t in vCal.TodoList)
                    {
                        // Summary, due date-time and Description must all be equal; UID is
                        // ignored. String == is ordinal and case-sensitive, so "Call" and "call"
                        // differ, and the same text due at a different time is not a match.
                        if (evt.Summary == t.Summary &&
                                evt.Due.Date == t.Due.Date &&
                                    evt.Description == t.Description)
                        {
                            matchingEvents.Add(t);
                        }
                    }

                }

                match = matchingEvents.ToArray();
                return match.Length != 0;
            }
            catch
            {
                match = new Todo[0];
                return false;
            }
        }

        /// <summary>
        /// Linear scan of the stored entries by exact UID; unlike most helpers here, exceptions
        /// propagate to the caller.
        /// </summary>
        public static bool TaskExists(UserData taskOwner, string guid)
        {
            TaskData data = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");
            foreach (TaskEventData evt in data.Events)
            {
                if (evt.UID == guid)
                    return true;
            }
            return false;
        }
        public static bool AddTask(UserData taskOwner, Todo item)
        {
            try
            {
                // The full collection is read so that the new entry can be appended and the whole
                // set written back in one UpdateTasks call.
                TaskData myTaskData = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");

                VCalendar todoTask = new VCalendar();
                TaskEventData taskData = new TaskEventData();
                todoTask.TodoList.Add(item);
                todoTask.Method = MethodTypes.PUBLISH;
                taskData.Data = todoTask.ToString();
                taskData.UID = item.UID;
                // Appended as a new entry; entries that already carry the same UID are left in
                // place.
                myTaskData.Events.Add(taskData);
                // The categories are registered for the owner before the write; an exception from
                // either step gives false.
                SyncMisc.UpdateCategories(taskOwner, (item as Todo).Categories);
                RemoteWrapper.UpdateTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "", myTaskData);
                return true;
            }
            catch (Exception e)
            {
                string ex = e.Message;
                return false;
            }
        }
        public static bool DeleteTask(UserData taskOwner, string guid)
        {
            try
            {
                TaskData data = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");
                // Only the first entry with the UID is removed, and the loop ends right after the
                // removal, so a collection changed during enumeration is never stepped again.
                foreach (TaskEventData evt in data.Events)
                {
                    if (evt.UID == guid)
                    {
                        data.Events.Remove(evt);
                        break;
                    }
                }
                // Written back and reported as true even when no entry matched the UID.
                RemoteWrapper.UpdateTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "", data);
                return true;
            }
            catch (Exception e)
            {
                string ex = e.Message;
                return false;
            }
        }
        public static Todo GetTask(UserData taskOwner, string guid)
        {

            try
            {
                TaskData data = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");
                foreach (TaskEventData evt in data.Events)
                {
                    if (evt.UID == guid)
                        return VCalendar.Parse(evt.Data).TodoList[0];
                }
            }
            catch
            {
            }
            return null;
        }

        public static string RequestTaskList(UserData taskOwner, ref int lastCmdID)
        {
            string taskXml = "";
            try
            {
                TaskData data = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");
                data.ParseAllEvents();
                foreach (VCalendar vCal in data.ParsedEvents)
                {
                    foreach (Todo todo in vCal.TodoList)
                    {
                        taskXml += SyncMlXml.GetAddItemXml(lastCmdID++, "b64", "text/x-s4j-sift", todo.UID, TaskToXml(todo));
                    }
                }
                return taskXml;
            }
            catch (Exception ex)
            {
                // On any exception the partly built XML is dropped, but lastCmdID keeps the
                // increments already made.
                string exMsg = ex.Message;
                return "";
            }
        }

        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> list = new Dictionary<object, DateTime>();
            TaskData data = RemoteWrapper.GetTasks(UserSession.MemberInfo, UserSession.MemberInfo.Domain, UserSession.MemberInfo.UserName, "");
            foreach (TaskEventData evt in data.Events)
            {
                VCalendar vCal = EvbeDex.Standards.Calendaring.VCalendar.Parse(evt.Data);
                foreach (Todo task in vCal.TodoList)
                {
                    list[task] = evt.LastModifiedUTC; // Hash the item, and the date it was modified
                }
            }

            return list;
        }
        public static string TaskToXml(Todo todo)
        {

            bool alarmSet = false;
            string alarmTime = "";

            string startDate = GetDate(todo.DateStart);
            string dueDate = GetDate(todo.Due);
            // Only the first alarm is used. ReminderSet is "1" even when the task has no start
            // date, and in that case ReminderTime is written empty.
            if (todo.AlarmList.Count > 0 && todo.AlarmList[0] != null)
            {
                alarmSet = true;
                // ReminderTime is a date-time, read back by XmlToTask: the start moved by the
                // trigger's offset, e.g. -15 min before a 09:00 start gives 08:45.
                if (todo.DateStart.IsSet)
                    alarmTime = GetDate(new DateTimeZone(todo.DateStart.Date.Add(todo.AlarmList[0].Trigger.Relative), todo.DateStart.TimeZone));
            }

            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.WriteStartElement("task");
            writer.WriteElementString("SIFVersion", "1.0");
            writer.WriteElementString("Subject", todo.Summary);
            writer.WriteElementString("Categories", todo.Categories);
            writer.WriteElementString("Body", todo.Description);
            writer.WriteElementString("ReminderSet", alarmSet ? "1" : "0");
            // Complete and TeamTask are written empty, and Sensitivity and IsRecurring are fixed
            // at 0, so this form sends no recurrence.
            writer.WriteElementString("Complete", "");
            writer.WriteElementString("TeamTask", "");
            writer.WriteElementString("ReminderTime", alarmTime);
            writer.WriteElementString("StartDate", startDate);
            writer.WriteElementString("DueDate", dueDate);
            writer.WriteElementString("Sensitivity", "0");
            // Scaled down by integer division: 5 gives 1, 9 gives 1 and 4 gives 0. XmlToTask
            // multiplies by 5, so 9 comes back as 5.
            writer.WriteElementString("Importance", (todo.Priority / 5).ToString());
            writer.WriteElementString("IsRecurring", "0");
            writer.WriteElementString("PercentComplete", todo.PercentComplete.ToString());
            writer.WriteEndElement();

            return sw.ToString();
        }

        public override string ConvertItemToXml(object item)
        {
            // Compared without lowercasing, unlike ParseItem; text/x-s4j-sife also selects SIF
            // task XML.
            string cType = ContentType();
            switch (cType)
            {
                case "text/x-s4j-sife":
                case "x-s4j-sift":
                case "text/x-s4j-sift":
                    return TaskToXml(item as Todo);
                case "text/calendar":
                case "text/vcalendar":
                case "text/x-vcalendar":
                default:
                    Todo task = item as Todo;
                    if (task != null)
                    {
                        VCalendar vCal = new VCalendar();
                        vCal.TodoList.Add(task);
                        return vCal.ToString();
                    }
                    break;
            }
            return "";
        }

        public static string RequestAllTaskItems(UserData taskOwner, string targetURI)
        {
            string taskItem = "";
            try
            {
                TaskData taskData = RemoteWrapper.GetTasks(taskOwner, taskOwner.Domain, taskOwner.UserName, "");
                taskData.ParseAllEvents();

                foreach (VCalendar vCal in taskData.ParsedEvents)
                {
                    foreach (Todo todo in vCal.TodoList)
                    {
                        // The "s" format yyyy-MM-ddTHH:mm:ss loses its '-' and ':' to give
                        // yyyyMMddTHHmmss. This value holds the start date and fills StartDate and
                        // PatternStartDate, while DueDate comes from Due.
                        string due = todo.DateStart.Date.ToString("s").Replace("-", "").Replace(":", "");
                        // Text values are XML-escaped, so '<' or '&' in them keeps the XML well formed.
                        string body = String.Format("<task>" +
                            "<Subject>{0}</Subject>" +
                            "<Categories>{1}</Categories>" +
                            "<Body>{2}</Body>" +
                            "<ReminderSet>{3}</ReminderSet>" +
                            "<Complete/><TeamTask/>" +
                            "<StartDate>{4}</StartDate>" +
                            "<DueDate>{5}</DueDate>" +
                            "<ReminderTime/>" +
                            "<Sensitivity>0</Sensitivity>" +
                            "<Importance>{6}</Importance>" +
                            "<IsRecurring>{7}</IsRecurring><Interval>{8}</Interval><MonthOfYear>{9}</MonthOfYear><DayOfMonth>{10}</DayOfMonth><DayOfWeekMask>{11}</DayOfWeekMask><PatternStartDate>{12}</PatternStartDate><NoEndDate>True</NoEndDate><PatternEndDate/></task>",
                                CommonTextConverter.XmlEncode(todo.Summary),
                                CommonTextConverter.XmlEncode(todo.Categories),
                                CommonTextConverter.XmlEncode(todo.Description),
                                Convert.ToBoolean(todo.AlarmList.Count),
                                due,
                                GetDate(todo.Due),
                                todo.Priority / 5, Convert.ToBoolean(todo.RRule.Count), todo.RRule.Interval, todo.TimeStamp.Date.Month, todo.TimeStamp.Date.Day, todo.TimeStamp.Date.DayOfWeek, due);
                        // ReminderSet and IsRecurring come from Convert.ToBoolean of counts, so
                        // they read "True" or "False" rather than the "1" or "0" that TaskToXml
                        // writes. MonthOfYear, DayOfMonth and DayOfWeekMask come from TimeStamp,
                        // and the weekday is formatted as its enum name.
                        taskItem += SyncMlXml.GetItemXml(targetURI, body, "b64");
                    }
                }
                return taskItem;
            }
            catch (Exception ex)
            {
                // On any exception all items built so far are dropped and an empty string is
                // returned.
                string exMsg = ex.Message;
                return "";
            }

        }

        public static Todo XmlToTask(XmlReader reader, string guid)
        {
            //Process XML to insert into DB
            Todo todo = new Todo();
            // The UID always comes from the caller's server id. Status stays NotStarted unless a
            // PercentComplete value changes it.
            todo.UID = guid;
            todo.Status = EventStatus.NotStarted;
            bool alarm = false;
            // Stays MinValue when no ReminderTime text appears, and that value then drives the
            // alarm offset below.
            DateTime alarmTime = DateTime.MinValue;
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
                        case "body":
                            todo.Description = reader.Value;
                            break;
                        case "categories":
                            todo.Categories = reader.Value;
                            break;
                        case "duedate":
                            todo.Due = GetDate(reader.Value);
                            break;
                        case "importance":
                            // Importance 2 becomes priority 10. A non-numeric value throws
                            // FormatException to the caller, since nothing in this method catches
                            // it.
                            todo.Priority = Int32.Parse(reader.Value) * 5;
                            break;
                        case "percentcomplete":
                            todo.PercentComplete = Int32.Parse(reader.Value);
                            // 0 maps to NotStarted, 100 to Completed, and any other value, such as
                            // 40, to InProgress.
                            if (todo.PercentComplete == 0)
                                todo.Status = EventStatus.NotStarted;
                            else if (todo.PercentComplete == 100)
                                todo.Status = EventStatus.Completed;
                            else
                                todo.Status = EventStatus.InProgress;
                            break;
                        case "remindertime":
                            // The reminder's date and its time of day (DateTimeZone.Date holds
                            // both).
                            alarmTime = GetDate(reader.Value).Date;
                            break;
                        case "reminderset":
                            // "1" (or "true") turns the alarm on; "0" leaves it off.
                            alarm = reader.Value == "1" || reader.Value.EqualsInvariant("true");
                            break;
                        case "subject":
                            todo.Summary = reader.Value;
                            break;
                        case "startdate":
                            todo.DateStart = GetDate(reader.Value);
                            break;
                    }
                }
            }

            // A start or due date falling in year 1 is replaced with MinValue in the "LOCAL" zone.
            if(todo.DateStart.Date.Year == 1)
                todo.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");

            if (todo.Due.Date.Year == 1)
                todo.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");

            if (alarm)
            {
                Alarm al = new Alarm();
                al.Action = "DISPLAY";
                // Offset in whole minutes from the reminder to the start: a 10:00 start with a
                // 09:30 reminder gives diffMin 30 and a trigger of -30 minutes, the offset
                // TaskToXml adds back to the start. The int cast truncates fractional minutes.
                int diffMin = (int)todo.DateStart.Date.Subtract(alarmTime).TotalMinutes;
                al.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, -diffMin, 0), false);
                // The display alarm reuses the task's description and summary as its own text.
                al.Description = todo.Description;
                al.Summary = todo.Summary;
                todo.AlarmList.Add(al);
            }

            return todo;
        }

    }
}
