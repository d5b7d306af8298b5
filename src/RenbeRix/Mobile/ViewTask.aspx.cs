/*
 * Shows one task, a to-do entry inside the owner's stored calendars, for the signed-in user or for
 * an owner who shares tasks with them, chosen by the taskId and ownerId query values. On load,
 * SetupTask checks share access and fetches the owner's whole task collection. It finds the to-do
 * whose UID equals taskId and renders its status, dates, reminder, priority, progress, description
 * and categories into a literal. The reminder label comes from matching the alarm's lead time
 * against ReminderTSList and taking the label at the same index from RemindersList. DeleteTask
 * works on the same collection: it removes the matching event, writes the collection back and then
 * reports the deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using SM = ZallaLio.Config;
using SM1 = EvbeDex.ZallaLio.MailStore.TaskData;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using System.Web.Script.Serialization;

namespace RenbeRix.Mobile
{
    public partial class ViewTask : HelperClasses.MobilePage
    {
        #region Variables     

        /// <summary>
        /// Cached per request from the query string; absent values become empty strings.
        /// </summary>
        private string _ownerId;
        private string _taskId;

        #endregion

        #region Declarations

        public string TaskID
        {
            get
            {
                if (_taskId == null)
                {
                    _taskId = Request.QueryString["taskId"] ?? "";
                }

                return _taskId;
            }
        }

        public string OwnerID
        {
            get
            {
                if (_ownerId == null)
                {
                    _ownerId = Request.QueryString["ownerId"] ?? "";
                }

                return _ownerId;
            }
        }

        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            // Page_Load is attached here, so SetupTask runs in the Load phase of every request,
            // postbacks included.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupTask();
        }

        #endregion

        #region WebMethods

        /// <summary>
        /// Expects TaskInfo JSON, the same shape SetupTask writes into TaskParameters.
        /// ResourceOwner is taken as sent, and only its part before the first @ is checked and
        /// used.
        /// </summary>
        [WebMethod]
        public static GenericResult DeleteTask(string taskParameters)
        {
            var result = new GenericResult();

            try
            {
                var javaScriptSerializer = new JavaScriptSerializer();
                var taskInfo = (TaskInfo)javaScriptSerializer.Deserialize(taskParameters, typeof(TaskInfo));
                // Deleting needs write access, meaning the caller must be the owner or hold a Full
                // share.
                if (!CanAccessShare(taskInfo.ResourceOwner.Split('@')[0], SharingItem.Tasks, true))
                    throw new UnauthorizedAccessException();
                // The owner's whole task collection is fetched, edited in memory and written back
                // below.
                var myTasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, taskInfo.ResourceOwner.Split('@')[0], "");

                // Find task and remove them
                foreach (var taskEvent in myTasks.Events)
                {
                    // Tasks are matched by UID against the client's TaskID. If nothing matches,
                    // nothing is changed and Result is still true.
                    if (taskEvent.UID == taskInfo.TaskID)
                    {
                        var tasks = VCalendar.Parse(taskEvent.Data);
                        if (tasks.TodoList[0] == null)
                        {
                            break;
                        }

                        // The loop breaks right after this removal, so enumeration never resumes
                        // over the changed collection.
                        myTasks.Events.Remove(taskEvent);

                        // The collection without the task is saved first. Only then is
                        // OnDeletedTask called, with the full owner string and the task id.
                        RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, taskInfo.ResourceOwner.Split('@')[0], "", myTasks);                        
                        RemoteWrapper.OnDeletedTask(Global.CurrentUser, taskInfo.ResourceOwner, taskInfo.TaskID);
                        break;
                    }
                }

                result.Result = true;
                return result;
            }
            catch
            {
                // Every failure, including a refused access check, yields the same generic failure
                // message.
                result.Result = false;
                result.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return result;
            }
        }

        [WebMethod]
        public static GenericResult ValidatePermissions(string taskParameters, string action)
        {
            // Tasks-specific entry point for client script; the shared check decides from the
            // task's ResourceOwner.
            return ValidatePermissions(taskParameters, action, SharingItem.Tasks);
        }

        #endregion

        #region Methods

        private void SetupTask()
        {
            var s = new StringBuilder();

            try
            {
                //BUILD HEADER
                var headerTitle = new StringBuilder(GlobalStrings.Task);

                // The finally makes the label show whatever title was built so far even if the
                // share lookup throws; the exception still reaches the outer catch.
                try
                {
                    if (OwnerID.HasValue())
                    {
                        var shareConnector = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks).Where(p => p.OwnerUsername == OwnerID).FirstOrDefault();
                        // With no matching connector the title stays as the plain task label.
                        if (shareConnector != null)
                        {
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(shareConnector.FriendlyName));
                        }
                    }
                    else
                    {
                        headerTitle.Append(" - " + GlobalStrings.MyTasks);
                    }
                }
                finally
                {
                    lblHeaderTitle.Text = headerTitle.ToString();
                }

                s.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");

                //BUILD    
                var taskIdStr = "";
                if (TaskID.HasValue())
                {
                    taskIdStr = TaskID;
                }

                SM1 task = null;
                var taskInfo = new TaskInfo();
                var javaScriptSerializer = new JavaScriptSerializer();

                // A shared collection is fetched only after the read-access check. A refusal lands
                // in the catch, and the page shows the no-items row.
                if (OwnerID.HasValue())
                {
                    if (!CanAccessShare(OwnerID, SharingItem.Tasks, false))
                        throw new UnauthorizedAccessException();
                    // NavHistory records which list the user came from, with the owner name
                    // appended for shared tasks.
                    NavHistory.Value = "SharedTasks," + OwnerID;
                    taskInfo.ResourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
                    task = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, OwnerID, "");
                }
                else
                {
                    NavHistory.Value = "MyTasks";
                    taskInfo.ResourceOwner = Global.CurrentUser.EmailAddress;
                    // For the user's own tasks, the owner name is the part of their email address
                    // before the first @, matching the shared branch which passes OwnerID
                    // directly.
                    task = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, taskInfo.ResourceOwner.Split('@')[0], "");
                }

                // The break inside only leaves the to-do loop; the outer loop keeps visiting the
                // remaining calendars.
                foreach (VCalendar cal in task.ParsedEvents)
                {
                    foreach (var todo in cal.TodoList)
                    {
                        // Only the to-do whose UID equals the requested id is rendered. With no
                        // match in any calendar, only the opening list tag is written.
                        if (taskIdStr == todo.UID && todo != null)
                        {
                            // TaskID is filled only on a match, so for an unmatched id the JSON
                            // carries no task id.
                            taskInfo.TaskID = taskIdStr;

                            string statusStr = "";
                            // Status values outside these five cases show a dash.
                            switch (todo.Status)
                            {
                                case EventStatus.Cancelled:
                                    statusStr = GlobalStrings.Canceled;
                                    break;
                                case EventStatus.Completed:
                                    statusStr = GlobalStrings.Completed;
                                    break;
                                case EventStatus.Confirmed:
                                    statusStr = GlobalStrings.Confirmed;
                                    break;
                                case EventStatus.InProgress:
                                    statusStr = GlobalStrings.InProcess;
                                    break;
                                case EventStatus.NotStarted:
                                    statusStr = GlobalStrings.NeedsAction;
                                    break;
                                default:
                                    statusStr = "-";
                                    break;
                            }

                            s.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");
                            s.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width-two ui-li-aside-size\"><b>{0}</b></p>", statusStr);
                            s.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate-two\">{0}</h3>", HttpUtility.HtmlEncode(todo.Summary));
                            s.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.StartDate, todo.DateStart.Date.ToString("M/d/yyyy h:mm tt"));
                            s.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.EndDate, todo.Due.Date.ToString("M/d/yyyy h:mm tt"));

                            var reminderList = RemindersList();
                            var reminder = "";
                            // Each alarm's relative trigger is negated into a lead time, and the
                            // first table entry at least that long is chosen. Example: a trigger
                            // 20 minutes before gives 20 minutes; the first entry of at least 20
                            // minutes is 30 minutes at index 4, so the label at index 4 is used.
                            // With several alarms the last match wins.
                            foreach (EvbeDex.Standards.Calendaring.Alarm a in todo.AlarmList)
                            {
                                var ts = a.Trigger.Relative.Negate();
                                for (int i = 0; i < ReminderTSList.Length; i++)
                                {
                                    // Entry 0 is zero, so a lead time of zero or less picks the
                                    // None label. A lead time over 14 days matches no entry and
                                    // leaves the previous result.
                                    if (ReminderTSList[i] >= ts)
                                    {
                                        // This relies on RemindersList and ReminderTSList having
                                        // the same length and order; the list is copied to an
                                        // array on every hit.
                                        reminder = reminderList.ToArray()[i];
                                        break;
                                    }
                                }
                            }
                            // An empty string means no alarm matched, and None is shown.
                            s.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.Reminder, !string.IsNullOrEmpty(reminder) ? reminder : GlobalStrings.None);
                            s.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.Priority, todo.Priority);

                            s.AppendFormat("<p class=\"clear\">");
                            // PercentComplete is used both as the bar width and as its text, e.g.
                            // 40 gives a width of 40% and the label 40%.
                            s.AppendFormat("<div class=\"meter\"><span style=\"width: {0}%;\"></span><p class=\"percentage\"><span>{0}%</span></p></div>", todo.PercentComplete);
                            s.AppendFormat("</p>");
                            s.AppendFormat("</li>");

                            // Closes the list opened before the loop, so the description and
                            // categories sections sit outside it.
                            s.AppendFormat("</ul>");

                            s.AppendFormat("<div id=\"description\" data-collapsed=\"false\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                                        "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                            s.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                            var message = HtmlConverter.PlainTextToHtml(todo.Description);

                            // If the converter returns null or empty text, a bold NA is shown in
                            // its place.
                            s.AppendFormat("<div class=\"message\">{0}</div>", !string.IsNullOrEmpty(message) ? message : "<b>" + GlobalStrings.NA + "</b>");
                            s.AppendFormat("</div>");

                            s.AppendFormat("<div id=\"categories\" data-collapsed=\"false\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                                        "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                            s.AppendFormat("<h3>{0}</h3>", GlobalStrings.Categories);                                                
                            // Here Categories is a comma-separated string. For example,
                            // "Work,Home" yields two rows, while spaces after commas stay part of
                            // the names.
                            if (todo.Categories.Length == 0)
                            {
                                s.AppendFormat("<p><b>{0}</b></p>", GlobalStrings.NA);
                            }
                            else
                            {
                                string[] categories = todo.Categories.Split(',');
                                s.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");
                                foreach (var category in categories)
                                {
                                    s.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"false\" class=\"ui-li-height\">");
                                    s.AppendFormat("<p class=\"ui-li-inline-header ui-li-text-truncate\">{0}</p>", HttpUtility.HtmlEncode(category));
                                    s.AppendFormat("</li>");
                                }
                                s.AppendFormat("</ul>");
                            }
                            s.AppendFormat("</div>");

                            // Stops after the first matching to-do in this calendar.
                            break;
                        }
                    }

                    // Written after every calendar, so the hidden field ends with the state after
                    // the last calendar; TaskID stays set once any calendar matched.
                    var taskJsonStr = javaScriptSerializer.Serialize(taskInfo);
                    TaskParameters.Value = taskJsonStr;
                }
            }
            catch
            {
                // These no-items tags are appended after whatever markup had already been built
                // before the failure.
                s.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                s.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                s.AppendFormat("</li>");
                s.AppendFormat("</ul>");
            }

            // The literal receives the markup in every case, success or failure.
            ltrlTaskView.Text = s.ToString();
        }

        //Drop down option for the task reminder
        readonly TimeSpan[] ReminderTSList = new[] {
            new TimeSpan(0,0,0),
            new TimeSpan(0,0,5,0),
            new TimeSpan(0,0,10,0),
            new TimeSpan(0,0,15,0),
            new TimeSpan(0,0,30,0),
            new TimeSpan(0,1,0,0),
            new TimeSpan(0,2,0,0),
            new TimeSpan(0,3,0,0),
            new TimeSpan(0,4,0,0),
            new TimeSpan(0,5,0,0),
            new TimeSpan(0,6,0,0),
            new TimeSpan(0,7,0,0),
            new TimeSpan(0,8,0,0),
            new TimeSpan(0,9,0,0),
            new TimeSpan(0,10,0,0),
            new TimeSpan(0,11,0,0),
            new TimeSpan(0,12,0,0),
            new TimeSpan(0,24,0,0),
            new TimeSpan(2,0,0,0),
            new TimeSpan(3,0,0,0),
            new TimeSpan(4,0,0,0),
            new TimeSpan(7,0,0,0),
            new TimeSpan(14,0,0,0),
        };

        /// <summary>
        /// Returns labels that pair index for index with ReminderTSList: 23 entries each, from None
        /// for zero up to two weeks. The ascending order of the spans is what lets the lookup take
        /// the first entry at least as long as the lead time.
        /// </summary>
        private List<string> RemindersList()
        {
            //Tasks and Notes List          
            string hourFormatOneString = GlobalStrings.HourFormatString;
            // Singular format strings serve the one-hour and one-week entries, and plural ones
            // serve the rest.
            string hourFormatMultiString = GlobalStrings.HoursFormatString;
            string minuteFormatMultiString = GlobalStrings.MinutesFormatString;
            string dayFormatMultiString = GlobalStrings.DaysFormatString;
            string weekFormatOneString = GlobalStrings.WeekFormatString;
            string weekFormatMultiString = GlobalStrings.WeeksFormatString;

            // Labels are formatted from GlobalStrings on every call, so they follow whatever those
            // strings return at that time.
            string[] reminderStrList = new string[] {
                GlobalStrings.None,
                string.Format(minuteFormatMultiString, 5),
                string.Format(minuteFormatMultiString, 10),
                string.Format(minuteFormatMultiString, 15),
                string.Format(minuteFormatMultiString, 30),
                string.Format(hourFormatOneString, 1),
                string.Format(hourFormatMultiString, 2),
                string.Format(hourFormatMultiString, 3),
                string.Format(hourFormatMultiString, 4),
                string.Format(hourFormatMultiString, 5),
                string.Format(hourFormatMultiString, 6),
                string.Format(hourFormatMultiString, 7),
                string.Format(hourFormatMultiString, 8),
                string.Format(hourFormatMultiString, 9),
                string.Format(hourFormatMultiString, 10),
                string.Format(hourFormatMultiString, 11),
                string.Format(hourFormatMultiString, 12),
                string.Format(hourFormatMultiString, 24),
                string.Format(dayFormatMultiString, 2),
                string.Format(dayFormatMultiString, 3),
                string.Format(dayFormatMultiString, 4),
                string.Format(weekFormatOneString, 1),
                string.Format(weekFormatMultiString, 2),
            };

            //Load up the list of options to return
            var reminderList = new List<string>();
            // A new list is built on each call, so callers get their own copy.
            foreach (var str in reminderStrList)
            {
                reminderList.Add(str);
            }

            return reminderList;
        }
        
        #endregion
    }
}
