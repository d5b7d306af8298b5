using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Mobile.HelperClasses;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;

namespace RenbeRix.Mobile
{
    public partial class Task : MobilePage
    {
        /// <summary>
        /// Each query-string property has a nullable backing field. Null means the query string has
        /// not been read yet in this request. A non-null value, even "" or false, is returned as is
        /// from then on.
        /// </summary>
        private string _action;
        private bool? _edit;
        private string _ownerId;
        private bool? _shared;
        private string _taskId;

        /// <summary>
        /// The query-string values are read once and cached per request. A missing value becomes ""
        /// for strings and false for flags.
        /// </summary>
        public string TaskID
        {
            get { return (_taskId = _taskId ?? (Request.QueryString["taskId"] ?? "")); }
        }

        public bool Edit
        {
            // A bool? field is needed so that a cached false can be told apart from a value that
            // has not been read yet.
            get { return (_edit = _edit ?? Request.QueryBool("edit", false)).Value; }
        }

        public bool Shared
        {
            // Shared matters only when a new task is created. The edit path decides sharing from
            // OwnerId alone.
            get { return (_shared = _shared ?? Request.QueryBool("shared", false)).Value; }
        }

        public string OwnerId
        {
            // OwnerId is a bare user name. SetupTask appends "@" and the current user's domain to
            // form the owner address, and compares the bare name with OwnerUsername on the share
            // connectors.
            get { return (_ownerId = _ownerId ?? (Request.QueryString["ownerId"] ?? "")); }
        }

        public string Action
        {
            get { return (_action = _action ?? (Request.QueryString["action"] ?? "")); }
        }

        #region Page Events
        /// <summary>
        /// Page_Load is attached here rather than through AutoEventWireup.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Page_Load is subscribed before base.OnInit runs, so the handler is in place well
            // before Load is raised. This wiring is what makes SetupTask run at all.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var isPostBack = IsPostBack;
            // SetupTask runs on first requests and postbacks alike, so the form markup and the
            // TaskParameter and NavHistory values are rebuilt on every load.
            SetupTask();
        }
        #endregion

        #region Web Methods
        /// <summary>
        /// This is the shared permission check, fixed to the Tasks share type. taskParameters is
        /// the JSON kept in TaskParameter.
        /// </summary>
        [WebMethod]
        public static GenericResult ValidatePermissions(string taskParameters, string action)
        {
            // The call goes to the three-argument overload with SharingItem.Tasks filled in, so
            // the client passes only the TaskInfo JSON and an action name.
            return ValidatePermissions(taskParameters, action, SharingItem.Tasks);
        }

        /// <summary>
        /// The submitted comma-separated entries are placed first, followed by the user's stored
        /// categories, and the combined list replaces the stored one. Any failure returns the
        /// generic error.
        /// </summary>
        [WebMethod]
        public static GenericResult AddCategory(string newCategoryEntry)
        {
            var result = new GenericResult();
            try
            {
                // The stored list is read first. If this read throws, nothing is written and the
                // generic error comes back.
                var userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var categoriesUsed = new HashSet<string>();

                var categories = new List<string>();

                // A null newCategoryEntry throws on Split and ends in the generic error.
                if (newCategoryEntry.Split(',').Length > 0)
                {
                    // Pieces are kept exactly as split, with no trimming and no removal of empty
                    // entries. For example, "Work, Home" adds "Work" and " Home", and a trailing
                    // comma adds an empty entry.
                    foreach (var cat in newCategoryEntry.Split(','))
                    {
                        categories.Add(cat);
                    }
                }
                else
                {
                    categories.Add(newCategoryEntry);
                }

                // categoriesUsed tracks only the stored categories, so a stored value repeated in
                // the stored list is written once.
                foreach (var category in userCategories)
                {
                    // For example, stored ["A","B","A"] with submitted "C" gives ["C","A","B"].
                    // The new entries keep their place at the front.
                    if (!categoriesUsed.Contains(category))
                    {
                        categoriesUsed.Add(category);
                        categories.Add(category);
                    }
                }
                // The array fully replaces the stored categories, so anything left out of it would
                // be lost. This is why the stored list is appended in full after the new entries.
                RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, categories.ToArray());
                result.Result = true;

                return result;
            }
            catch
            {
                // The message joins the localized error title and the failure text with a comma
                // and no space. SaveTask uses the same format for its generic error.
                result.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                result.Result = false;

                return result;
            }
        }

        [WebMethod]
        public static GenericResult SaveTask(string taskParameters, string summary, string status, int reminder,
                                             string categories, string startDate, string endDate, int priority,
                                             int percentComplete, string description)
        {
            var result = new GenericResult();

            // Any failure while parsing, checking access or storing ends in the same generic error
            // message, with Result set to false.
            try
            {
                // The JSON comes from TaskParameter, which SetupTask fills with this same
                // serializer from a TaskInfo, so the property names match on both sides.
                var serializer = new JavaScriptSerializer();
                var tsk = new TaskInfo();

                if (!string.IsNullOrEmpty(taskParameters))
                {
                    tsk = (TaskInfo)serializer.Deserialize(taskParameters, typeof(TaskInfo));
                }

                var tskAccess = ShareAccess.None;
                // The task store and the sharing check are keyed by the part of ResourceOwner
                // before '@'. If ResourceOwner is missing, this throws, and the catch returns the
                // generic error.
                tskAccess = WebHelper.GetAccessToShareWS(Global.CurrentUser, tsk.ResourceOwner.Split('@')[0], SharingItem.Tasks, string.Empty);

                // Only access levels above Read may save. Both None and Read are refused before
                // anything is written.
                if (tskAccess == ShareAccess.None || tskAccess == ShareAccess.Read)
                {
                    // A refusal returns the sharing message rather than the generic error. Nothing
                    // has been loaded or written at this point.
                    result.Result = false;
                    result.Message = GlobalStrings.Sharing_NoAccessToResource;
                    return result;
                }

                // The strings are parsed with the server culture. Parse returns an unspecified
                // kind, which ToUniversalTime treats as local server time before converting.
                var tmpDateStart = DateTime.Parse(startDate).ToUniversalTime();
                // An empty or unparsable date string throws FormatException here, and a null one
                // throws ArgumentNullException. Either ends in the generic error before anything
                // is removed or written. For example, 09:00 on a server at UTC+2 becomes 07:00
                // UTC.
                var tmpDateEnd = DateTime.Parse(endDate).ToUniversalTime();
                // The status must be an EventStatus member name. The page renders these names as
                // the option values of taskStatusSelect.
                var state = (EventStatus)Enum.Parse(typeof(EventStatus), status);

                // The owner's full collection is loaded once. The same object is used to find the
                // edited entry, to write the removal, and to write the final list with the new
                // entry appended.
                var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, tsk.ResourceOwner.Split('@')[0], "");
                var eventData = new TaskEventData();

                // These two are used only while looking for the stored entry. Both are replaced
                // with new objects once the search is done.
                VCalendar tmpVCalendar = null;
                Todo tmpTodo = null;
                // New tasks get a 32-hex-digit UID with no hyphens ("n" format). An edit
                // overwrites it with the existing ID.
                var uid = Guid.NewGuid().ToString("n");

                // Remove Existing
                if (!string.IsNullOrEmpty(tsk.TaskID))
                {
                    // The existing UID is kept so that the rebuilt item replaces the stored one
                    // instead of creating a second task.
                    uid = tsk.TaskID;

                    // Only the first entry with a matching UID is looked at, because the loop ends
                    // after it either way.
                    foreach (TaskEventData ted in tasks.Events)
                    {
                        // UIDs are compared with ordinal, case-sensitive string equality, so the
                        // TaskID from the page must match the stored UID exactly.
                        if (ted.UID == uid)
                        {
                            tmpVCalendar = VCalendar.Parse(ted.Data);
                            tmpTodo = tmpVCalendar.TodoList[0];

                            if (tmpTodo == null)
                                break;

                            // The loop breaks right after Remove, so enumeration never continues
                            // over the changed collection.
                            tasks.Events.Remove(ted);
                            // The removal is written before the replacement is built. An edit
                            // therefore calls UpdateTasks twice on the same collection object:
                            // once without the old entry, and once with the new one.
                            RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain,
                                                      tsk.ResourceOwner.Split('@')[0], "", tasks);

                            // OnDeletedTask receives the full ResourceOwner address, while
                            // GetTasks and UpdateTasks receive only the user part before '@'.
                            RemoteWrapper.OnDeletedTask(Global.CurrentUser, tsk.ResourceOwner, uid);
                            break;
                        }
                    }
                }

                tmpVCalendar = new VCalendar();
                tmpTodo = new Todo();

                tmpTodo.Summary = summary;
                tmpTodo.UID = uid;
                // Every saved task gets the Public class, whatever class the stored item had.
                tmpTodo.Class = ClassTypes.Public;
                // Contact holds the full owner address, including the domain, taken from the
                // TaskInfo.
                tmpTodo.Contact = tsk.ResourceOwner;
                // Created is set to now on every save, because the item is always rebuilt from
                // scratch.
                tmpTodo.Created = new DateTimeZone(DateTime.UtcNow, "UTC");

                // A null description makes the Replace calls below throw, which ends in the
                // generic error.
                var tmpDesc = "";
                // The client sends line breaks as the literal text \lb. These are turned back into
                // CRLF here.
                tmpDesc = description.Replace("\\lb", "\r\n");
                tmpDesc = tmpDesc.Replace("\\\\lb", "\r\n");
                // Going to LF first and then back to CRLF means that existing CRLF pairs are not
                // doubled, while lone LFs become CRLF. For example, "a\r\nb\nc" becomes
                // "a\r\nb\r\nc".
                tmpDesc = tmpDesc.Replace("\r\n", "\n").Replace("\n", "\r\n");
                tmpTodo.Description = tmpDesc;

                // Both numbers are stored exactly as sent, with no range check in this method.
                tmpTodo.PercentComplete = percentComplete;
                tmpTodo.Priority = priority;
                // LastModified and Created each read UtcNow separately, so they can differ by a
                // tiny amount.
                tmpTodo.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
                tmpTodo.Status = state;

                // Categories are only stored for the user's own tasks. This matches the page,
                // which hides the category list for shared tasks.
                if (!categories.IsNullOrEmpty() && !tsk.IsShared)
                {
                    // The string is stored as sent. SetupTask later splits it on ',' and trims
                    // each piece, so "Work, Home" reads back as "Work" and "Home".
                    tmpTodo.Categories = categories;
                }

                if (reminder != 0)
                {
                    // This table must keep the same length (23) and the same order as
                    // RemindersList, because the client sends the position of the chosen label.
                    // Entry 0 is "no reminder" and is never used here, since reminder 0 skips this
                    // block.
                    var spans = new[]
                    {
                        new TimeSpan(0, 0, 0, 0),
                        new TimeSpan(0, 0, 5, 0),
                        new TimeSpan(0, 0, 10, 0),
                        new TimeSpan(0, 0, 15, 0),
                        new TimeSpan(0, 0, 30, 0),
                        new TimeSpan(0, 1, 0, 0),
                        new TimeSpan(0, 2, 0, 0),
                        new TimeSpan(0, 3, 0, 0),
                        new TimeSpan(0, 4, 0, 0),
                        new TimeSpan(0, 5, 0, 0),
                        new TimeSpan(0, 6, 0, 0),
                        new TimeSpan(0, 7, 0, 0),
                        new TimeSpan(0, 8, 0, 0),
                        new TimeSpan(0, 9, 0, 0),
                        new TimeSpan(0, 10, 0, 0),
                        new TimeSpan(0, 11, 0, 0),
                        new TimeSpan(0, 12, 0, 0),
                        new TimeSpan(0, 24, 0, 0),
                        new TimeSpan(0, 48, 0, 0),
                        new TimeSpan(0, 72, 0, 0),
                        new TimeSpan(0, 96, 0, 0),
                        new TimeSpan(0, 168, 0, 0),
                        new TimeSpan(0, 336, 0, 0)
                    };

                    // A reminder outside 0 to 22, such as 23 or -1, makes the spans lookup throw
                    // IndexOutOfRangeException, and the save ends in the generic error.
                    var alarm = new Alarm();

                    tmpTodo.AlarmList.Clear();
                    // DISPLAY is the iCalendar alarm action for showing a message. The description
                    // is a localized string, and the summary is the literal "{0}".
                    alarm.Action = "DISPLAY";
                    alarm.Description = GlobalStrings.EmailReminderBody;
                    alarm.Summary = "{0}";
                    // The reminder value is an index into the spans table, not a number of
                    // minutes. The span is negated so the alarm fires before the task rather than
                    // after it. For example, reminder 5 selects one hour, and the trigger becomes
                    // minus one hour.
                    alarm.Trigger = new Alarm.AlarmTrigger(spans[reminder].Negate(), false);
                    tmpTodo.AlarmList.Add(alarm);
                }

                // DateTime.MinValue stands for "no date" and is stored with the LOCAL zone rather
                // than UTC.
                if (tmpDateStart != DateTime.MinValue)
                {
                    tmpTodo.DateStart = new DateTimeZone(tmpDateStart, "UTC");
                }
                else
                {
                    tmpTodo.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
                }

                if (tmpDateEnd != DateTime.MinValue)
                {
                    tmpTodo.Due = new DateTimeZone(tmpDateEnd, "UTC");
                }
                else
                {
                    tmpTodo.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
                }

                tmpVCalendar.TodoList.Add(tmpTodo);
                tmpVCalendar.Method = MethodTypes.REQUEST;
                // This text is what VCalendar.Parse reads back when SetupTask, or a later save,
                // looks the task up by UID.
                eventData.Data = tmpVCalendar.ToString();
                eventData.UID = uid;
                // NextEvent gets the time of the save, not the task's start or due time.
                eventData.NextEvent = DateTime.UtcNow;
                // The rebuilt item is appended to the same collection that was loaded above, so
                // one UpdateTasks call writes the full list back.
                tasks.Events.Add(eventData);
                RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain,
                                          tsk.ResourceOwner.Split('@')[0], "", tasks);

                result.Result = true;

                return result;
            }
            catch
            {
                result.Result = false;
                result.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);

                return result;
            }
        }
        #endregion

        #region Methods
        private void SetupTask()
        {
            var sb = new StringBuilder();
            // AppendFormat still parses its format string when no arguments are given, so a
            // literal brace in these fragments would throw FormatException. The data-options JSON
            // avoids this by being passed as an argument.
            sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");

            try
            {
                var serializer = new JavaScriptSerializer();
                var tsk = new TaskInfo();
                // showCategories starts true and is cleared only for shared tasks, in either
                // branch.
                var showCategories = true;

                // The title depends only on whether taskId is present, not on whether the task is
                // later found.
                var title = new StringBuilder(string.Format("{0} {1}",
                    TaskID.HasValue() ? GlobalStrings.Edit : GlobalStrings.New, GlobalStrings.Task));
                try
                {
                    if (!OwnerId.HasValue())
                    {
                        title.Append(" - " + GlobalStrings.MyTasks);
                    }
                    else
                    {
                        // The friendly name comes from the current user's Tasks share connectors.
                        // If there is no match, the title has no owner suffix.
                        var sharedReferenceTask = UserCache.GetUsersShareConnectors(Global.CurrentUser)
                                                    .Where(p => p.ShareType == SharingItem.Tasks)
                                                    .FirstOrDefault(p => p.OwnerUsername == OwnerId);
                        // Only the first connector whose OwnerUsername equals OwnerId is used.
                        if (sharedReferenceTask != null)
                        {
                            // The friendly name is encoded because Label text is written into the
                            // page without encoding.
                            title.Append(" - " + HttpUtility.HtmlEncode(sharedReferenceTask.FriendlyName));
                        }
                    }
                }
                finally
                {
                    // The header is set in finally, so the title still shows even if the
                    // share-connector lookup throws.
                    lblHeaderTitle.Text = title.ToString();
                }

                // A taskId in the query string selects the edit form. Without one, the page builds
                // a blank form.
                if (TaskID.HasValue())
                {
                    var owner = "";
                    var taskId = "";

                    // When editing, an owner ID alone marks the task as shared. When creating,
                    // Shared must also be true.
                    if (OwnerId.HasValue())
                    {
                        // The outer catch catches this exception, so a user without access sees
                        // the header and an empty list with no field values.
                        if (!CanAccessShare(OwnerId, SharingItem.Tasks, false))
                            throw new UnauthorizedAccessException();
                        showCategories = false;
                        // A shared owner is assumed to be in the current user's domain.
                        owner = OwnerId + "@" + Global.CurrentUser.Domain;
                        // NavHistory holds "owner,taskId" for a shared edit and just the task ID
                        // for an own edit. The new-task branch uses "SharedTasks,owner" or
                        // "MyTasks".
                        NavHistory.Value = OwnerId + "," + TaskID;
                        tsk.IsShared = true;
                    }
                    else
                    {
                        // For the user's own task the owner is the full email address, so the part
                        // before '@' that is passed to GetTasks is the user's own name.
                        owner = Global.CurrentUser.EmailAddress;
                        NavHistory.Value = TaskID;
                    }

                    tsk.TaskID = TaskID;
                    tsk.ResourceOwner = owner;

                    // The serialized TaskInfo, holding the ID, owner and shared flag, is what
                    // SaveTask and ValidatePermissions receive as taskParameters.
                    var tskInfo = serializer.Serialize(tsk);
                    // TaskParameter is set before any loading, so it holds the task identity even
                    // if the lookup below fails.
                    TaskParameter.Value = tskInfo;

                    #region Load
                    sb.AppendFormat("<li data-mini=\"true\">");

                    Todo todo = null;
                    var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain,
                        tsk.ResourceOwner.Split('@')[0], "");

                    foreach (TaskEventData ted in tasks.Events)
                    {
                        if (ted.UID == tsk.TaskID)
                        {
                            var tmpVCalendar = VCalendar.Parse(ted.Data);
                            todo = tmpVCalendar.TodoList[0];

                            if (todo == null)
                                break;

                            break;
                        }
                    }

                    switch (todo.Status)
                    {
                        case EventStatus.Cancelled:
                            var statusCanceled = GlobalStrings.Canceled;
                            break;
                        case EventStatus.Completed:
                            var statusComplete = GlobalStrings.Completed;
                            break;
                        case EventStatus.Confirmed:
                            var statusConfirmed = GlobalStrings.Confirmed;
                            break;
                        case EventStatus.InProgress:
                            var statusInProcess = GlobalStrings.InProcess;
                            break;
                        case EventStatus.NotStarted:
                            var statusNeedsAction = GlobalStrings.NeedsAction;
                            break;
                        default:
                            break;
                    }

                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                    // Encoding matters here because the summary goes into a double-quoted
                    // attribute. A quote in the summary would otherwise end the value early.
                    sb.AppendFormat("<input id=\"taskSummary\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\" />",
                                            HttpUtility.HtmlEncode(todo.Summary));
                    sb.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartDate);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    // The options string carries its own single quotes and is inserted after
                    // data-options= without quotes. The single quotes therefore become the
                    // attribute delimiters, and the JSON's double quotes stay inside the value.
                    // Passing the string as a format argument also keeps its braces from being
                    // read as format items.
                    dynamic dateSettings =
                        "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    sb.AppendFormat(
                        "<input id=\"StartDatePicker\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>",
                        dateSettings, todo.DateStart.Date.ToString("yyyy-MM-dd"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartTime);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    dynamic timeSettings =
                        "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                    sb.AppendFormat(
                        "<input id=\"StartTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />",
                        timeSettings, todo.DateStart.Date.ToString("hh:mm tt"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTime);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    dynamic dateSettingsEnd =
                        "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true  }'";
                    // The end date and end time both come from Due, the value SaveTask fills from
                    // endDate.
                    sb.AppendFormat(
                        "<input id=\"EndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>",
                        dateSettingsEnd, todo.Due.Date.ToString("yyyy-MM-dd"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTimeDuration);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    dynamic timeSettingsEnd =
                        "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true  }'";
                    sb.AppendFormat(
                        "<input id=\"EndTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />",
                        timeSettingsEnd, todo.Due.Date.ToString("hh:mm tt"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Priority);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"slider-input-adjust\">");
                    // Priority is offered as 0 to 10, and percent complete as 0 to 100 in steps of
                    // 10.
                    sb.AppendFormat(
                        "<input id=\"taskPriority\" type=\"range\" value=\"{0}\" min=\"0\" max=\"10\" data-highlight=\"true\" data-theme=\"d\" data-track-theme=\"b\" />",
                        todo.Priority);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.PercentComplete);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"slider-input-adjust\">");
                    sb.AppendFormat(
                        "<input id=\"taskPercentage\" type=\"range\" value=\"{0}\" min=\"0\" max=\"100\" step=\"10\" data-highlight=\"true\" data-theme=\"d\" data-track-theme=\"b\" />",
                        todo.PercentComplete);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div id=\"statusContent\" data-inline=\"false\">");
                    sb.AppendFormat(
                        "<select id=\"taskStatusSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    // Option values are EventStatus names, which SaveTask parses back with
                    // Enum.Parse. Only these four statuses can be picked.
                    if (todo.Status == EventStatus.NotStarted)
                    {
                        sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", EventStatus.NotStarted,
                                        GlobalStrings.NotStarted);
                    }
                    else
                    {
                        sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.NotStarted, GlobalStrings.NotStarted);
                    }
                    if (todo.Status == EventStatus.InProgress)
                    {
                        sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", EventStatus.InProgress,
                                        GlobalStrings.InProcess);
                    }
                    else
                    {
                        sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.InProgress, GlobalStrings.InProcess);
                    }
                    if (todo.Status == EventStatus.Completed)
                    {
                        sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", EventStatus.Completed,
                                        GlobalStrings.Completed);
                    }
                    else
                    {
                        sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.Completed, GlobalStrings.Completed);
                    }
                    if (todo.Status == EventStatus.Cancelled)
                    {
                        sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", EventStatus.Cancelled,
                                        GlobalStrings.Canceled);
                    }
                    else
                    {
                        sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.Cancelled, GlobalStrings.Canceled);
                    }
                    sb.AppendFormat("</select>");
                    sb.AppendFormat("<div id=\"reminderContent\" data-inline=\"false\">");
                    sb.AppendFormat(
                        "<select id=\"taskReminderSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    if (todo.AlarmList.Count > 0)
                    {
                        // This is the same span table as in SaveTask, in the same order. It turns
                        // a stored alarm back into a label from RemindersList, so both copies must
                        // change together.
                        var spans = new[]
                        {
                            new TimeSpan(0, 0, 0, 0),
                            new TimeSpan(0, 0, 5, 0),
                            new TimeSpan(0, 0, 10, 0),
                            new TimeSpan(0, 0, 15, 0),
                            new TimeSpan(0, 0, 30, 0),
                            new TimeSpan(0, 1, 0, 0),
                            new TimeSpan(0, 2, 0, 0),
                            new TimeSpan(0, 3, 0, 0),
                            new TimeSpan(0, 4, 0, 0),
                            new TimeSpan(0, 5, 0, 0),
                            new TimeSpan(0, 6, 0, 0),
                            new TimeSpan(0, 7, 0, 0),
                            new TimeSpan(0, 8, 0, 0),
                            new TimeSpan(0, 9, 0, 0),
                            new TimeSpan(0, 10, 0, 0),
                            new TimeSpan(0, 11, 0, 0),
                            new TimeSpan(0, 12, 0, 0),
                            new TimeSpan(0, 24, 0, 0),
                            new TimeSpan(0, 48, 0, 0),
                            new TimeSpan(0, 72, 0, 0),
                            new TimeSpan(0, 96, 0, 0),
                            new TimeSpan(0, 168, 0, 0),
                            new TimeSpan(0, 336, 0, 0)
                        };

                        var remindersList = RemindersList();
                        var reminderSeleced = "";
                        // When a task has several alarms, the last one that matches decides the
                        // selected label.
                        foreach (var alarm in todo.AlarmList)
                        {
                            // Stored triggers are negative offsets (before the task), so they are
                            // negated to compare with the positive spans.
                            var relative = alarm.Trigger.Relative.Negate();
                            // An alarm set after the task negates to a negative span and matches
                            // index 0, the no-reminder label. An offset past two weeks, such as 20
                            // days, matches nothing; unless another alarm matched, reminderSeleced
                            // stays empty and no option is marked.
                            for (var i = 0; i < spans.Length; i++)
                            {
                                // The first span at or beyond the stored offset wins, so an offset
                                // between two entries rounds up. For example, an alarm 20 minutes
                                // before the task matches the 30-minute entry at index 4.
                                if (spans[i] >= relative)
                                {
                                    // Index i is used on the label list, which works only while
                                    // both arrays line up one to one.
                                    reminderSeleced = remindersList.ToArray()[i];
                                    break;
                                }
                            }
                        }

                        foreach (var reminder in remindersList)
                        {
                            if (reminder.EqualsInvariant(reminderSeleced))
                            {
                                // The option value is the label text itself, and the selection is
                                // found by comparing labels, not positions.
                                sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", reminder, reminder);
                            }
                            else
                            {
                                sb.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                            }
                        }
                    }
                    else
                    {
                        // With no stored alarm, no option is marked, so the select shows its first
                        // label, the no-reminder entry.
                        foreach (var reminder in RemindersList())
                        {
                            sb.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                        }
                    }
                    sb.AppendFormat("</select>");
                    sb.AppendFormat("</div>");

                    // Stored categories are a comma-separated string. They are trimmed and matched
                    // case-insensitively against the user's category list to preselect options.
                    var currentCategories = todo.Categories.Split(',');
                    var currentCategorySet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var category in currentCategories)
                    {
                        currentCategorySet.Add(category.Trim());
                    }
                    // The user's categories are fetched even when the list is hidden for a shared
                    // task.
                    var userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    if (showCategories)
                    {
                        sb.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\">");
                        sb.AppendFormat(
                            "<select id=\"taskCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                        // The placeholder option carries the value "None" and the localized
                        // no-categories label.
                        sb.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>",
                                        GlobalStrings.NoneCategories);
                        if (userCategories.Length > 0)
                        {
                            for (var i = 0; i < userCategories.Length; i++)
                            {
                                // For example, a task stored with "Work, home" preselects the user
                                // categories "Work" and "Home", but not "Homework".
                                if (currentCategorySet.Contains(userCategories[i]))
                                {
                                    // Category names are HTML-encoded because they are
                                    // user-defined and are written into both the value and the
                                    // label.
                                    sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(userCategories[i]));
                                }
                                else
                                {
                                    sb.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(userCategories[i]));
                                }
                            }
                        }
                        sb.AppendFormat("</select>");
                        sb.AppendFormat("</div>");
                    }

                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                    sb.AppendFormat("</div>");
                    // The description is encoded as the textarea's text content, so stored CRLF
                    // line breaks show as line breaks.
                    sb.AppendFormat(
                        "<textarea id=\"taskDescription\" class=\"compose-input-adjust-textarea\">{0}</textarea>",
                        HttpUtility.HtmlEncode(todo.Description));
                    sb.AppendFormat("</li>");
                    #endregion
                }
                else
                {
                    #region New
                    // The owner defaults to the current user and is replaced only in the shared
                    // case below.
                    tsk.ResourceOwner = Global.CurrentUser.EmailAddress;

                    // A new task goes to a colleague's list only when both shared=true and ownerId
                    // are present. Otherwise it goes to the current user's list.
                    if (Shared && OwnerId.HasValue())
                    {
                        showCategories = false;
                        NavHistory.Value = "SharedTasks," + OwnerId;
                        tsk.ResourceOwner = OwnerId + "@" + Global.CurrentUser.Domain;
                        tsk.IsShared = true;
                    }
                    else
                    {
                        NavHistory.Value = "MyTasks";
                    }

                    var tskInfo = serializer.Serialize(tsk);
                    // TaskID is not set in this branch. As long as it stays empty, SaveTask takes
                    // the create path and generates a fresh UID.
                    TaskParameter.Value = tskInfo;

                    dynamic timeSettings;

                    sb.AppendFormat("<li data-mini=\"true\">");

                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                    sb.AppendFormat(
                        "<input id=\"taskSummary\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div name=\"summaryTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // A new task defaults to 9:00 today for the start time and 10:00 for the end
                    // time.
                    var dtNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 0, 0);

                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartDate);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    dynamic dateSettings =
                        "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    // The date pickers use the server's current date from DateTime.Now, not the
                    // client's date.
                    sb.AppendFormat(
                        "<input id=\"StartDatePicker\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>",
                        dateSettings, DateTime.Now.ToString("yyyy-MM-dd"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.StartTime);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    timeSettings = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                    sb.AppendFormat(
                        "<input id=\"StartTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />",
                        timeSettings, dtNow.ToString("hh:mm tt"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTime);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    dynamic dateSettingsEnd =
                        "'{ \"mode\": \"calbox\", \"notButtons\": false, \"afterToday\": true, \"centerWindow\": true, \"focusMode\": true }'";
                    sb.AppendFormat(
                        "<input id=\"EndDatePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>",
                        dateSettingsEnd, DateTime.Now.ToString("yyyy-MM-dd"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing\"></div>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EndTimeDuration);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    timeSettings = "'{ \"mode\": \"timebox\", \"timeFormatOverride\": 12, \"centerWindow\": true, \"focusMode\": true }'";
                    sb.AppendFormat(
                        "<input id=\"EndTimePicker\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\" />",
                        timeSettings, dtNow.AddHours(1).ToString("hh:mm tt"));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Priority);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"slider-input-adjust\">");
                    // A new task starts at priority 0 and 0 percent complete.
                    sb.AppendFormat(
                        "<input id=\"taskPriority\" type=\"range\" value=\"0\" min=\"0\" max=\"10\" data-highlight=\"true\" data-theme=\"d\" data-track-theme=\"b\" />");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.PercentComplete);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"slider-input-adjust\">");
                    sb.AppendFormat(
                        "<input id=\"taskPercentage\" type=\"range\" value=\"0\" min=\"0\" max=\"100\" step=\"10\" data-highlight=\"true\" data-theme=\"d\" data-track-theme=\"b\" />");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div id=\"statusContent\" data-inline=\"false\">");
                    sb.AppendFormat(
                        "<select id=\"taskStatusSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    // No option is marked, so the select opens on its first entry, NotStarted.
                    sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.NotStarted, GlobalStrings.NotStarted);
                    sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.InProgress, GlobalStrings.InProcess);
                    sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.Completed, GlobalStrings.Completed);
                    sb.AppendFormat("<option value=\"{0}\">{1}</option>", EventStatus.Cancelled, GlobalStrings.Canceled);
                    sb.AppendFormat("</select>");
                    sb.AppendFormat("<div id=\"reminderContent\" data-inline=\"false\">");
                    sb.AppendFormat(
                        "<select id=\"taskReminderSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    foreach (var reminder in RemindersList())
                    {
                        sb.AppendFormat("<option value=\"{0}\">{1}</option>", reminder, reminder);
                    }
                    sb.AppendFormat("</select>");
                    sb.AppendFormat("</div>");

                    // As in the edit branch, the categories are fetched even when the list is
                    // hidden.
                    var userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    if (showCategories)
                    {
                        sb.AppendFormat("<div id=\"statusCategoryContent\" data-inline=\"false\">");
                        sb.AppendFormat(
                            "<select id=\"taskCategorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                        sb.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>",
                                        GlobalStrings.NoneCategories);
                        if (userCategories.Length > 0)
                        {
                            // No category is preselected for a new task.
                            foreach (var category in userCategories)
                            {
                                sb.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(category));
                            }
                        }
                        sb.AppendFormat("</select>");
                        sb.AppendFormat("</div>");
                    }

                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat(
                        "<textarea id=\"taskDescription\" class=\"compose-input-adjust-textarea\"></textarea>");
                    sb.AppendFormat("</li>");
                    #endregion
                }
            }
            catch
            {
                // On any exception, the list is closed here and sb keeps everything appended
                // before the failure.
                sb.AppendFormat("</ul>");
            }

            // The literal is assigned even after a failure, so the page shows whatever HTML was
            // built up to that point.
            ltrlTask.Text = sb.ToString();
        }

        /// <summary>
        /// The order of these labels is the contract with both span tables: index 0 is no reminder,
        /// index 5 is one hour, and index 22 is two weeks. Adding, removing or reordering entries
        /// shifts which reminder gets saved.
        /// </summary>
        private string[] RemindersList()
        {
            // Each local is a localized format string with a {0} slot. The singular forms are used
            // only for a count of 1.
            var hourOne = GlobalStrings.HourFormatString;
            var hours = GlobalStrings.HoursFormatString;
            var minuteOne = GlobalStrings.MinuteFormatString;
            var minutes = GlobalStrings.MinutesFormatString;
            var days = GlobalStrings.DaysFormatString;
            var weekOne = GlobalStrings.WeekFormatString;
            var weeks = GlobalStrings.WeeksFormatString;

            // The units change as the counts grow. 24 still uses the hours form, 2 to 4 use days,
            // and the last two entries are 1 and 2 weeks. The matching span entries are 24, 48,
            // 72, 96, 168 and 336 hours.
            return new[]
            {
                GlobalStrings.NoReminder,
                string.Format(minutes, 5),
                string.Format(minutes, 10),
                string.Format(minutes, 15),
                string.Format(minutes, 30),
                string.Format(hourOne, 1),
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
                string.Format(weekOne, 1),
                string.Format(weeks, 2)
            };
        }
        #endregion
    }
}
