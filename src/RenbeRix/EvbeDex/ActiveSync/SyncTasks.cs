using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Timers;
using System.Xml.Serialization;
using System.IO;

using EvbeDex;
using EvbeDex.Standards;
using EvbeDex.Standards.Calendaring;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
  /// <summary>
  /// Maps the user's stored tasks to ActiveSync task items and back. Changes are made on the cached
  /// TaskData and written back as a whole in SaveItems.
  /// </summary>
  public class SyncTasks : SyncBase
  {
    /// <summary>
    /// Loaded once per instance and then reused, so the adds and deletes made in this sync land on
    /// the same object that SaveItems writes back.
    /// </summary>
    private TaskData   _cdCache = null; // cache the tasks!

    public SyncTasks(ActiveSyncFolder folder)
      : base(folder)
    {
    }

    TaskData TasksData
    {
      get
      {
        // Tasks are only loaded for the root folder path; for any other path this stays null and
        // every caller that reads Events will throw.
        if (_cdCache == null && Folder.Path == "\\")
          _cdCache = RemoteWrapper.GetTasks(Handler.User, Handler.User.domain, Handler.User.userName, "");

        return _cdCache;
      }
    }

    protected override Dictionary<string, SyncMetaItem> GetSMSyncItems()
    {
      Dictionary<string, SyncMetaItem> items = new Dictionary<string, SyncMetaItem>();

      foreach (TaskEventData data in TasksData.Events)
      {
        // Keyed by UID, so if two events share a UID the later one replaces the earlier.
        items[data.UID] = new SyncMetaItem()
        {
          itemGuid = data.UID,
          serverId = data.UID,
          lastUpdateUtc = data.LastModifiedUTC.ToBinary(),
          collectionId = Folder.ServerId
        };
      }
      return items;
    }

    public override SyncApplicationData GetApplicationData(SyncMetaItem item, bool isUpdate, bool isFetch)
    {
      SyncApplicationData ad = new SyncApplicationData();
      ad.PrimaryNamespace = "Tasks";

      TaskEventData task = GetTask(item.itemGuid);
      if (task == null)
        return null;
      VCalendar vCalendar = VCalendar.Parse(task.Data);

      if (vCalendar.TodoList.Count == 0)
        return null;
      Todo todo = vCalendar.TodoList[0];

      // Both dates are adjusted with a zero offset before formatting; a missing date comes back as
      // "" from GetDate and AddField then leaves that field out.
      string taskStartDate = GetDate(vCalendar.Adjust(todo.DateStart, new TimeSpan(0)));
      string taskDueDate = GetDate(vCalendar.Adjust(todo.Due, new TimeSpan(0)));
      bool hasAlarm = false;
      int alarmMinutes = 0;
      // An empty alarm list throws on index 0, and the catch treats that as having no reminder.
      try
      {
        if (todo.AlarmList[0] != null)
        {
          hasAlarm = true;
          // A trigger of -15 minutes before the due time becomes alarmMinutes = 15.
          alarmMinutes = (int)todo.AlarmList[0].Trigger.Relative.Negate().TotalMinutes;
        }
      }
      catch
      {
        hasAlarm = false;
      }

      AddField("StartDate", taskStartDate, ref ad);
      AddField("Subject", todo.Summary, ref ad);
      // Integer division, so priorities 1-4 give 0, 5-9 give 1, and only 10 or more would give 2.
      AddField("Importance", // Task priorities go from 1-9, then get scaled to 0-2 as far as this client is concerned
              (todo.Priority / 5).ToString(), ref ad);
      AddField("UTCDueDate", taskDueDate, ref ad);
      AddField("DueDate", taskDueDate, ref ad);

      if (todo.PercentComplete == 100)
      {
        AddField("Complete", "1", ref ad);
        // There is no stored completion date, so the due date is sent in its place.
        AddField("DateCompleted", taskDueDate, ref ad);
      }
      else
        AddField("Complete", "0", ref ad);

      // A zero-minute alarm is reported as no reminder. If the due date is missing, GetDate yields
      // an empty time and ReminderSet is not sent at all.
      if (hasAlarm && alarmMinutes != 0)
      {
        try
        {
          // Reminder = due minus |alarmMinutes|, so a due of 10:00 with alarmMinutes 15 gives
          // 09:45.
          AddField("ReminderTime",
                GetDate(vCalendar.Adjust(todo.Due, new TimeSpan(0))
                .AddMinutes(-Math.Abs(alarmMinutes))), ref ad);
          AddField("ReminderSet", "1", ref ad);
        }
        catch { }
      }
      else
        AddField("ReminderSet", "0", ref ad);

      BodyPreference tBodyPreference;
      if (todo.Description.HasValue())
      {
        ad.Body = new SyncBody();
        // Line endings are normalized to CRLF: bare LF and CRLF both become CRLF, and a lone CR is
        // dropped.
        ad.Body.Data = todo.Description.Replace("\r", "").Replace("\n", "\r\n");
        // The size is counted before truncation, so the client is told the full length.
        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
        ad.Body.Truncated = false;
        ad.Body.Type = BodyType.PlainText;
        ad.Body.NativeBodyType = BodyType.PlainText;

        // for added client compatibility
        if (Options.BodyPreferences.ContainsKey(BodyType.PlainText))
        {
          tBodyPreference = Options.BodyPreferences[BodyType.PlainText];
          // A truncation size of 0 or less means the body is not truncated.
          if (tBodyPreference.TruncationSize > 0 && ad.Body.Data.Length > tBodyPreference.TruncationSize)
          {
            ad.Body.Data = ad.Body.Data.Substring(0, tBodyPreference.TruncationSize);
            ad.Body.Truncated = true;
          }
        }
      }

      if (todo.Categories.Length > 0 && IsSupported("Categories"))
        ad.Categories = todo.Categories.SplitAndTrim(new char[] { ',' });

      return ad;
    }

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
    /// Adds a key/value pair to the applicationData that will be sent to the client
    //   if the value is empty or null it will not be added
    /// </summary>
    /// <param name="fieldName">field name</param>
    /// <param name="fieldValue">field value, is only added if it has a value, null or empty will not be added</param>
    private void AddField(string fieldName, string fieldValue, ref SyncApplicationData ad)
    {
      // HasValue skips null or empty values, so a missing date or subject leaves no key rather
      // than an empty one.
      if (fieldValue.HasValue())
        ad.keyVals[fieldName] = fieldValue;
    }

    public static DateTimeZone GetDate(string dateText)
    {
       // Today's UTC date is the base; SetTimeFromXmlDateTime overwrites its time from the text.
       // The result is always labelled UTC.
       DateTime dt= DateTime.UtcNow;
       dt = dt.SetTimeFromXmlDateTime(dateText);
      return new DateTimeZone( dt,"UTC");
    }

    /// <summary>
    /// Returns "" for anything that is not a DateTimeZone or a DateTime, including null.
    /// </summary>
    public static string GetDate(object date)
    {
      if (date is DateTimeZone )
        return (date as DateTimeZone).Date.ToXmlDateTime();
      else if (date is DateTime )
        return ((DateTime)date).ToXmlDateTime();
        
      return "";
    }

    /// <summary>
    /// Gets tasks based on UID
    /// </summary>
    /// <param name="guid">task UID</param>
    /// <returns></returns>
    private TaskEventData GetTask(string guid)
    {
      // Linear search by UID; the first match wins.
      foreach (TaskEventData task in TasksData.Events)
      {
        if (task.UID == guid)
          return task;
      }
      return null;
    }

    /// <summary>
    /// Removes the task from the cache and notifies the server. The removal is only persisted when
    /// SaveItems runs.
    /// </summary>
    protected override SyncStatus DeleteItem(string serverId)
    {
      if (!MappedItems.ContainsKey(serverId))
        return SyncStatus.ObjectNotFound;

      SyncMetaItem item = MappedItems[serverId];
      TaskEventData task = GetTask(item.itemGuid);
      if (task == null)
        return SyncStatus.ObjectNotFound;

      TasksData.Events.Remove(task);
      RemoteWrapper.OnDeletedTask(Handler.User, Handler.User.EmailAddress, item.itemGuid);

      MappedItems.Remove(serverId);
      return SyncStatus.Success;
    }

    protected override void SaveItems()
    {
      // Writes back the whole cached list; if nothing loaded it, _cdCache is null here.
      RemoteWrapper.UpdateTasks(Handler.User, Handler.User.domain, Handler.User.UserName, "", _cdCache);
    }

    /// <summary>
    /// On any conversion failure the ref argument is set to null, and callers check for that.
    /// </summary>
    private void GetTaskData(SyncApplicationData appData, string guid, ref TaskEventData taskEventData)
    {
      try
      {
        VCalendar vCal = new VCalendar();
        Todo task = AppDataToTask(appData, guid);
        vCal.TodoList.Add(task);
        vCal.Method = MethodTypes.NONE;

        taskEventData.Data = vCal.ToString();
        taskEventData.UID = task.UID;
      }
      catch
      {
        taskEventData = null;
      }
    }

    /// <summary>
    /// Converts an application Task object into an sm task object
    /// </summary>
    /// <param name="appData">application data</param>
    /// <param name="guid">Task UID</param>
    /// <returns>ZallaLio Task object</returns>
    private Todo AppDataToTask(SyncApplicationData appData, string guid)
    {
      DateTimeZone tempDate;
      string value = null;
      Todo task = new Todo();
      task.UID = guid;

      if (GetField("Subject", ref value, ref appData)) // Subject
        task.Summary = value;
      try
      {
        // Reverses the /5 on the way out: client 0-2 becomes 0, 5, 10. Text that is not a number
        // leaves the priority unset.
        if (GetField("Importance", ref value, ref appData))      // Importance
          task.Priority = int.Parse(value) * 5; // Task priorities go from 1-9, then get scaled to 0-2 as far as 
      }                                                               // this client is concerned.  Multiply by 5 to re-scale then divide.
      catch { }
      if (GetField("UTCStartDate", ref value, ref appData)) // UTCStartDate
        task.DateStart = GetDate(value);
      else if (GetField("StartDate", ref value, ref appData)) //StartDate
      {
        tempDate = GetDate(value);
        // The local time less the user's bias is UTC; Subtract returns a new DateTime, so the
        // result is wrapped in a new DateTimeZone.
        tempDate = new DateTimeZone(tempDate.Date.Subtract(UserInformation.GetUserTimeZoneBias(Handler.User, tempDate.Date)), "UTC");
        task.DateStart = tempDate;
      }
      if (GetField("UTCDueDate", ref value, ref appData)) // UTCDueDate
        task.Due = GetDate(value);
      else if (GetField("DueDate", ref value, ref appData)) // DueDate
      {
        tempDate = GetDate(value);
        tempDate = new DateTimeZone(tempDate.Date.Subtract(UserInformation.GetUserTimeZoneBias(Handler.User, tempDate.Date)), "UTC");
        task.Due = tempDate;
      }
      // Anything except Complete = "1", including a missing field, marks the task open at 0%.
      if (GetField("Complete", ref value, ref appData) && value == "1") // Complete
      {
        task.PercentComplete = 100;
        task.Status = EvbeDex.Standards.Calendaring.EventStatus.Completed;
      }
      else
      {
        task.PercentComplete = 0;
        task.Status = EvbeDex.Standards.Calendaring.EventStatus.NotStarted;
      }

      try
      {
        if (GetField("ReminderSet", ref value, ref appData) && value == "1"
        && task.Due.Date != DateTime.MinValue) // ReminderSet
        {
          GetField("ReminderTime", ref value, ref appData); // ReminderTime
          // Minutes from the reminder time to the due time; a due of 10:00 with a reminder of
          // 09:45 gives 15. A missing ReminderTime still uses the previous value of value.
          int minutes = (int)task.Due.Date.Subtract(GetDate(value).Date).TotalMinutes;

          Alarm alarm = new Alarm();
          alarm.Action = "DISPLAY";
          // A span of -15 minutes here is read back by GetApplicationData as Negate = 15,
          // giving alarmMinutes 15, which means 15 minutes before due.
          alarm.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, -minutes, 0), false);
          alarm.Description = task.Description;
          alarm.Summary = task.Summary;
          task.AlarmList.Add(alarm);
        }
      }
      catch { }

      if (appData.Body != null && appData.Body.Data.HasValue())
      {
        if (appData.Body.Type == BodyType.RTF)//convert the rtf
        {
          // An RTF body arrives as base64 compressed RTF and is stored as plain text.
          task.Description = Utility.ConvertRTFtoPlainText(Converters.CompressedRTFConverter.DecompressRTFB64(appData.Body.Data));
        }
        else
        {
          task.Description = appData.Body.Data;
        }
      }

      return task;
    }

    protected override SyncStatus AddItem(SyncChange command)
    {
      TaskEventData taskData = new TaskEventData();
      // Generate a GUID for the add.  This is what will really be "OUR" id in 
      // the system and stored as the UID for the task;
      GetTaskData(command.ApplicationData, Guid.NewGuid().ToString("n"), ref taskData);

      if (taskData == null)
        return SyncStatus.ConversionError;

      TasksData.Events.Add(taskData);

      // Give the 'correct' serverId back to the phone
      command.ServerId = taskData.UID;
      MappedItems[command.ServerId] = new SyncMetaItem()
      {
        collectionId = Collection.CollectionId,
        itemGuid = taskData.UID,
        serverId = command.ServerId,
        lastUpdateUtc = taskData.LastModifiedUTC.ToBinary()
      };

      return SyncStatus.Success;
    }

    protected override SyncStatus UpdateItem(SyncChange command)
    {
      // A ServerId that was never mapped returns ObjectNotFound, as in DeleteItem.
      if (!MappedItems.ContainsKey(command.ServerId))
        return SyncStatus.ObjectNotFound;
      SyncMetaItem metaItem = MappedItems[command.ServerId];
      TaskEventData taskEventData = GetTask(metaItem.itemGuid);
      if (taskEventData == null)
        return SyncStatus.ObjectNotFound;

      // GetTaskData writes the new data straight into the cached event object, so the cache is
      // updated without replacing the entry.
      GetTaskData(command.ApplicationData, taskEventData.UID, ref taskEventData);

      if (taskEventData == null)
        return SyncStatus.ConversionError;

      taskEventData.LastModifiedUTC = DateTime.UtcNow;
      metaItem.lastUpdateUtc = taskEventData.LastModifiedUTC.ToBinary();

      return SyncStatus.Success;
    }
  }
}
