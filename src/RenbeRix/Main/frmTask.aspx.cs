namespace RenbeRix.Main
{
    using ZallaLio.Config;
    using ZallaLio.Config.Calendaring;
    using EvbeDex.Standards.Calendaring;
    using ZallaLio.Config.Searching;
    using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
    using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
    using ZallaLio.RemoteInterface.DataClasses;
    using ZallaLio.RemoteInterface.Sharing;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Common.Text;
    using EvbeDex.HyperControls;
    using EvbeDex.Web;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Misc;
    using RenbeRix.HelperClasses.Users;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Threading.Tasks;
    using EvbeDex.Common.XSS;

    public class frmTask : RenbeRix.HelperClasses.CustomPage
    {
#region Member variables
        #region Private
        
        /// <summary>
        /// Reminder lead times indexed in step with the labels built in SetPageItems: 23 entries,
        /// index 0 meaning no reminder. Save negates the chosen entry into an alarm trigger; load
        /// negates the trigger back and picks the first entry at least as long.
        /// </summary>
        private readonly TimeSpan[] _reminderTimeSpanOptions = new TimeSpan[] { new TimeSpan(0), 
            new TimeSpan(0, 5, 0), 
            new TimeSpan(0, 10, 0), 
            new TimeSpan(0, 15, 0), 
            new TimeSpan(0, 30, 0), 
            new TimeSpan(1, 0, 0), 
            new TimeSpan(2, 0, 0), 
            new TimeSpan(3, 0, 0), 
            new TimeSpan(4, 0, 0), 
            new TimeSpan(5, 0, 0), 
            new TimeSpan(6, 0, 0), 
            new TimeSpan(7, 0, 0), 
            new TimeSpan(8, 0, 0), 
            new TimeSpan(9, 0, 0), 
            new TimeSpan(10, 0, 0), 
            new TimeSpan(11, 0, 0), 
            new TimeSpan(12, 0, 0), 
            new TimeSpan(24, 0, 0), 
            new TimeSpan(2, 0, 0, 0), 
            new TimeSpan(3, 0, 0, 0), 
            new TimeSpan(4, 0, 0, 0),
            new TimeSpan(7, 0, 0, 0), 
            new TimeSpan(14, 0, 0, 0) 
        };

        #endregion

        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuTaskView;
        protected EvbeDex.Web.WebControls.MenuItem btnSaveText;
        protected EvbeDex.Web.WebControls.MenuItem btnManageCategories;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab3;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected System.Web.UI.UpdatePanel UP0;
        protected System.Web.UI.WebControls.HiddenField txtPassedMessageID;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;
        protected EvbeDex.HyperControls.DropDownSetting lstAccounts;
        protected EvbeDex.HyperControls.TextSetting SubjectBox;
        protected EvbeDex.HyperControls.ExtensibleSetting EmailInfo;
        protected System.Web.UI.WebControls.Literal litEmailInfo;
        protected EvbeDex.Web.WebControls.DateTimeSetting TaskTimePicker;
        protected EvbeDex.HyperControls.DropDownSetting ReminderDropDown;
        protected EvbeDex.HyperControls.DropDownSetting ComboPriority;
        protected EvbeDex.HyperControls.DropDownSetting ComboStatus;
        protected EvbeDex.HyperControls.DropDownSetting ComboPercent;
        protected EvbeDex.HyperControls.HyperPageView DescriptionTab;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;
        protected EvbeDex.HyperControls.HyperPageView CategoriesTab;
        protected EvbeDex.HyperControls.SettingsContainer tblCategories;
        protected System.Web.UI.WebControls.TextBox txtCategoryCount;
        protected System.Web.UI.WebControls.TextBox txtCategories;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        #endregion
#endregion

#region Properties

        #region Private
        
        /// <summary>
        /// Access level for the task list being viewed, filled by VerifyAccess in Page_Load and
        /// again before a delete.
        /// </summary>
        private ShareAccess _access;

        /// <summary>
        /// True when the page is working on someone else's shared task list rather than the user's
        /// own, as reported by VerifyAccess.
        /// </summary>
        private bool _shared;
        #endregion

        /// <summary>
        /// Categories belong to the signed-in user's own list, so the categories tab and button are
        /// offered only when not viewing a share.
        /// </summary>
        private bool ShowCategories
        {
            get { return !_shared; }
        }

        #endregion

#region Methods

        #region Event Handlers

        #region Protected Methods

        /// <summary>
        /// Wires the save, delete and load handlers; Page_Load is attached here instead of through
        /// auto-wiring, so it runs during the Load phase before the button click handlers.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // Copies the linked message ID from the query string into a hidden field once, so
                // the value travels with every later postback.
                this.txtPassedMessageID.Value = Request.QueryString["MessageID"];

                if (!ShowCategories)
                {
                    TabStrip.Tabs[2].Visible = false;
                    btnManageCategories.Visible = false;
                }
            }

            this.btnSaveText.Click += new EventHandler(this.SaveTextImageButton_Click);
            this.btnDelete.Click += new EventHandler(this.DeleteImageButton_Click);
            this.Load += new EventHandler(this.Page_Load);

            base.OnInit(e);
        }

        #endregion

        #region Private Methods

        private void Page_Load(object sender, EventArgs e)
        {
            // Handles every request. It verifies access, sets button visibility from the access
            // level, and then takes one of two paths. On the first request it fills the lists and,
            // when editing, loads the task. On a postback it only rebuilds the category
            // checkboxes, which are created in code and are not kept between requests. In both
            // cases it finishes by showing the linked e-mail, if any.
            SubjectBox.Focus();

            // Set our document title header before page processing
            this.Title = Request.QueryString["friendlyName"] != null ? XSSHelper.SanitizeForHtml(Request.QueryString["friendlyName"]) : GlobalStrings.MyTasks;

            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";

            // Security check of this page, will determine if we are in view mode
            try
            {
                // VerifyAccess is called with an empty string for the second argument. If it
                // throws, the message is shown and the rest of the load is skipped, so none of the
                // lists or task data are filled.
                WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out _shared, out _access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            if (!this.IsPostBack && _shared)
            {
                btnManageCategories.Visible = false;
                TabStrip.Tabs[2].Visible = false;
            }

            // Read-only access removes both saving and deleting, whatever branch follows.
            if (_access == ShareAccess.Read)
            {
                btnDelete.Visible = false;
                btnSaveText.Visible = false;
            }

            if (!IsPostBack)
            {
                // Delete starts hidden and is shown again only when an existing task is being
                // edited with Full access.
                btnDelete.Visible = false;

                SetLinks();

                // When editing, the account list is preselected to the task owner passed in
                // "user". A value not present in the list leaves the default "My Tasks" entry
                // selected.
                if (!Request.QueryString["edit"].IsNullOrEmpty())
                {
                    String user = Request.QueryString["user"];
                    if (user.IsNullOrEmpty() == false)
                    {
                        ListItem lstItem = lstAccounts.Items.FindByValue(user);

                        if (lstItem != null)
                        {
                            lstAccounts.SelectedValue = lstItem.Value;
                        }
                    }
                }

                // The owner cannot be changed while editing, because the task is removed and
                // re-saved under the same "user" value.
                lstAccounts.Enabled = Request.QueryString["edit"].IsNullOrEmpty();

                if ((Request.QueryString["edit"] != null) && (Request.QueryString["edit"] != ""))
                {
                    if (_access == ShareAccess.Full)
                    {
                        btnDelete.Visible = true;
                    }
                    else
                    {
                        // Editing with less than Full access hides Save as well, so only
                        // full-access editors can change an existing task.
                        btnSaveText.Visible = false;
                    }

                    try
                    {
                        String uid = Request.QueryString["edit"];

                        VCalendar cal = null;
                        Todo td = null;
                        // Finds the task by UID in the resource owner's list and parses its
                        // iCalendar text. A matching entry without a VTODO sends the browser to a
                        // blank new-task page. An unmatched UID leaves td null, so the next
                        // statement throws and the outer catch shows FailedToLoad.
                        foreach (TaskEventData tedata in RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "").Events)
                        {
                            if (tedata.UID == uid)
                            {
                                cal = VCalendar.Parse(tedata.Data);
                                txtPassedMessageID.Value = tedata.AttachedMessageID;

                                td = cal.TodoList.Count > 0 ? cal.TodoList[0] : null;

                                // no TODO is defined, redirect to a new TODO page -- something is wrong with the database
                                if (td == null)
                                {
                                    Response.Redirect("frmTask.aspx?newtask=true");
                                    return;
                                }
                                break;
                            }
                        }

                        // reminder setting
                        foreach (Alarm a in td.AlarmList)
                        {
                            // Trigger offsets are stored as negative spans before the due time, so
                            // negating gives a positive lead time. For example, a trigger of -20
                            // minutes gives 20 minutes; the first option not shorter than that is
                            // 30 minutes at index 4. With several alarms, the last one decides; a
                            // lead time over 14 days leaves the selection unchanged.
                            TimeSpan ts = a.Trigger.Relative.Negate();

                            for (int i = 0; i < _reminderTimeSpanOptions.Length; i++)
                            {
                                if (_reminderTimeSpanOptions[i] >= ts)
                                {
                                    ReminderDropDown.SelectedIndex = i;
                                    break;
                                }
                            }
                        }

                        SubjectBox.Text = td.Summary;

                        //times
                        DateTime start = cal.Adjust(td.DateStart, UserInformation.GetUserTimeZoneBias(td.DateStart.Date));
                        // Start and due are shifted into the user's time zone, each using the bias
                        // for its own date, before being shown in the picker.
                        DateTime end = cal.Adjust(td.Due, UserInformation.GetUserTimeZoneBias(td.Due.Date));
                        SetTimes(start, end);

                        ckeditor.Text = td.Description;

                        try
                        {
                            // Maps stored values onto list indexes filled by SetLinks. For
                            // percent, 45 gives 45 % 101 / 10 = 4, shown as "40", and 100 gives
                            // index 10. Priority 0–10 maps directly, and larger values wrap, so 12
                            // gives 1.
                            this.ComboPercent.SelectedIndex = td.PercentComplete % 101 / 10;
                            this.ComboPriority.SelectedIndex = td.Priority % 11;
                            switch (td.Status)
                            {
                                // These indexes follow the save switch (0 InProcess, 1 Completed,
                                // 2 Cancelled, 3 NeedsAction), the order in which SetLinks adds
                                // the labels.
                                case EventStatus.NotStarted:   ComboStatus.SelectedIndex = 3; break;
                                case EventStatus.InProgress:     ComboStatus.SelectedIndex = 0; break;
                                case EventStatus.Completed:     ComboStatus.SelectedIndex = 1; break;
                                case EventStatus.Cancelled:     ComboStatus.SelectedIndex = 2; break;
                            }
                        }
                        catch
                        {/*we dont care if this fails*/}

                        // Categories are loaded only for the user's own tasks; a failure here
                        // leaves the categories tab empty without failing the page.
                        if (!_shared)
                        {
                            try
                            {
                                String[] thisTaskCategories = td.Categories.SplitAndTrim(',');
                                String[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                                SetCategories(thisTaskCategories, usersCategories);
                            }
                            catch { }
                        }
                    }
                    catch
                    {
                        ResultFailure = GlobalStrings.FailedToLoad;
                    }
                }
                else
                {
                    // A new task starts with no categories checked, but the user's full category
                    // list is still shown when not viewing a share.
                    String[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    if (!_shared)
                    {
                        SetCategories(new String[] { }, usersCategories);
                    }
                }
            }
            else
            {
                // On a postback the category rows must exist again before rendering. The task's
                // saved categories are re-read so the checkboxes show its current set; for a new
                // task uid is null, nothing matches and the list starts empty.
                String uid = Request.QueryString["edit"];

                Todo td = null;
                foreach (TaskEventData tedata in RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "").Events)
                {
                    if (tedata.UID == uid)
                    {
                        td = VCalendar.Parse(tedata.Data).TodoList[0];
                        break;
                    }
                }

                String[] thisTaskCategories = new String[] { };
                if (td != null)
                {
                    thisTaskCategories = td.Categories.SplitAndTrim(',');
                }

                String[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                SetCategories(thisTaskCategories, usersCategories);
            }

            // if viewing a shared non-writable task, disable core saving/editing controls
            if (_shared && _access == ShareAccess.Read)
            {
                // Shared, read-only viewing additionally locks the form controls through
                // SetReadOnly.
                WebHelper.Current.SetReadOnly(this);
            }

            //is this task item linked to an email?
            EmailInfo.Visible = txtPassedMessageID.Value.HasValue()
                ? true
                : false;

            if (txtPassedMessageID.Value.HasValue())
            {
                ShowLinkedMessage();
            }
        }

        #region Buttons
        /// <summary>
        /// Access is checked again at click time, and exceptions from VerifyAccess propagate. A
        /// shared list needs Full access, and CanWriteTasks must allow writing to the owner's
        /// tasks. The owner defaults to the current user when no "user" parameter is present. The
        /// session flag lets the task list view notice the deletion; in popup mode the opener's
        /// grid is refreshed and the window closed.
        /// </summary>
        private void DeleteImageButton_Click(object sender, EventArgs e)
        {
            String uid = Request.QueryString["edit"];

            // recheck security, in case share got deleted
            // rethrow error if anything occurs, this is in case the session is invalid
            WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out _shared, out _access);
            if (_shared && _access != ShareAccess.Full)
            {
                return;
            }

            String user = Request.QueryString["user"]; //might be null if this is a personal task we are working with
            if (user == null)
            {
                user = Global.CurrentUser.UserName;
            }

            if (!CanWriteTasks(user))
            {
                return;
            }

            if (uid.HasValue())
            {
                DeleteTask(uid, user);
            }

            Session["TasksViewDeleteClicked"] = true;

            if(Request.QueryString["popup"].HasValue())
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
            }
        }

        /// <summary>
        /// Writing is always allowed for the user's own tasks, compared case-insensitively. Another
        /// owner's tasks need enterprise licensing, shared tasks enabled for the domain, and a
        /// Tasks share from that owner with at least Full access.
        /// </summary>
        private bool CanWriteTasks(String user)
        {
            if (String.Equals(user, Global.CurrentUser.UserName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!LicensingHelper.Details.HasEnterpriseFunctionality || !UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedTasks)
            {
                return false;
            }

            return UserCache.GetUsersShareConnectors(Global.CurrentUser).Any(p => p.ShareType == SharingItem.Tasks && p.Access >= ShareAccess.Full && String.Equals(p.OwnerUsername, user, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads the owner's whole task list, removes the entry with the given UID, and writes the
        /// whole list back, then reports the deletion. Leaving the loop right after the removal
        /// avoids enumerating a collection that has just been changed. An unknown UID does nothing.
        /// </summary>
        private void DeleteTask(String uid, String user)
        {
            TaskData td = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, user, "");

            foreach (TaskEventData tdata in td.Events)
            {
                if (tdata.UID == uid)
                {
                    VCalendar cal = VCalendar.Parse(tdata.Data);
                    Todo task = cal.TodoList[0];

                    // can't delete a Todo that doesn't exist
                    if (task == null)
                    {
                        return;
                    }

                    td.Events.Remove(tdata);
                    // The modified list is written back and the deletion reported under
                    // WebHelper.Current.ResourceOwnerUsername, not the user parameter used for the
                    // read above.
                    RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "", td);
                    RemoteWrapper.OnDeletedTask(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, uid);
                    break;
                }
            }
        }

        /// <summary>
        /// Exceptions from the picker are swallowed, so bad values leave it unchanged.
        /// </summary>
        private void SetTimes(DateTime start, DateTime end)
        {
            try
            {
                this.TaskTimePicker.StartDateTime = start;
                this.TaskTimePicker.EndDateTime = end;
            }
            catch { }
        }

        /// <summary>
        /// Reads the picker's range. Unset or unreadable values stay DateTime.MinValue, and the
        /// pair is swapped if reversed, so start never follows end. For example, 14:00–13:00
        /// becomes 13:00–14:00. If only end fails, the swap makes start MinValue.
        /// </summary>
        private void GetTimes(out DateTime start, out DateTime end)
        {
            start = DateTime.MinValue;
            end = DateTime.MinValue;
            try
            {
                start = ((DateTime)this.TaskTimePicker.StartDateTime);
                end = ((DateTime)this.TaskTimePicker.EndDateTime);
            }
            catch { }

            if (start > end)
            {
                DateTime swap = start;
                start = end;
                end = swap;
            }
        }

        /// <summary>
        /// "My Tasks" always comes first, with the current user name as its value. Shared owners
        /// are added only with enterprise licensing and shared tasks enabled for the domain.
        /// </summary>
        private void FillAccountsList()
        {
            lstAccounts.Items.Clear();

            //add my tasks
            lstAccounts.Items.Add(new ListItem(GlobalStrings.MyTasks, Global.CurrentUser.UserName));

            // without enterprise functionality, only the user's own tasks are listed
            if (!LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                return;
            }

            if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedTasks)
            {
                return;
            }
            else
            {
                // New tasks may only be created in shares with Full access. Editing also lists
                // Read shares, so the owner passed in "user" can be found and preselected.
                ShareAccess minAccess = ShareAccess.Full;

                if (!Request.QueryString["edit"].IsNullOrEmpty())
                {
                    minAccess = ShareAccess.Read;
                }

                foreach (var share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks && p.Access >= minAccess))
                {
                    lstAccounts.Items.Add(new ListItem(share.FriendlyName, share.OwnerUsername));
                }

                return;
            }
        }

        /// <summary>
        /// Fills the account list, the default time range and the reminder labels; it is called
        /// only on the first request, through SetLinks.
        /// </summary>
        private void SetPageItems()
        {
            //load the account drop down list
            FillAccountsList();

            //date check
            if ((Request.QueryString["dt"] != null) && (Request.QueryString["dt"] != ""))
            {
                try
                {
                    // A "dt" date is parsed invariantly and given the current local time of day.
                    // It is then converted to UTC and shifted by the user's bias, giving a
                    // one-hour slot. A parse failure leaves the picker untouched.
                    DateTime date =
                        DateTime.Parse(Request.QueryString["dt"], CultureInfo.InvariantCulture);

                    date = (date.Add(DateTime.Now.TimeOfDay));
                    DateTime nDate = (date.ToUniversalTime());
                    nDate = nDate.Add(UserInformation.GetUserTimeZoneBias(nDate));

                    SetTimes(nDate, nDate.AddMinutes(60));
                }
                catch { }
            }
            else
            {
                // Without "dt", the slot starts at the next quarter hour in the user's time. For
                // example, 10:07:33 loses its seconds and gains 8 minutes to become 10:15. 10:45
                // gains 15 minutes to become 11:00. An exact 10:00 still moves to 10:15.
                DateTime today = DateTime.UtcNow;
                DateTime tempDate = today.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
                tempDate = tempDate.AddSeconds((-1 * tempDate.Second));
                //round up to nearest 15 minute
                tempDate = tempDate.AddMinutes(((tempDate.Minute / 15 + 1) * 15) - tempDate.Minute);

                SetTimes(tempDate, tempDate.AddHours(1));
            }

            #region Reminder Drop Down Set Up



            string hourString = GlobalStrings.HourFormatString;
            string hoursString = GlobalStrings.HoursFormatString;
            string minuteString = GlobalStrings.MinuteFormatString;
            string minutesString = GlobalStrings.MinutesFormatString;
            string daysString = GlobalStrings.DaysFormatString;
            string weekString = GlobalStrings.WeekFormatString;
            string weeksString = GlobalStrings.WeeksFormatString;

            // This must be in sync with _reminderTimeSpanOptions
            string[] options = new string[]
            {
                GlobalStrings.None, 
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
            };
            
            // Items are added in array order, so each drop-down index matches the same index in
            // _reminderTimeSpanOptions.
            foreach (string str in options)
            {
                ReminderDropDown.Items.Add(str);
            }

            ReminderDropDown.SelectedIndex = 0; // set default to None

            #endregion
        }

        /// <summary>
        /// Fills every drop-down on the first request. Percent gets 0,10,…,100 (11 items) and
        /// priority gets 0–10. Status items are added in the index order used by the load switch in
        /// Page_Load and the save switch.
        /// </summary>
        private void SetLinks()
        {
            this.SetPageItems();

            for (int a = 0; a < 101; a += 10)
            {
                this.ComboPercent.Items.Add(a.ToString());
            }

            for (int a = 0; a < 11; a++)
            {
                this.ComboPriority.Items.Add(a.ToString());
            }

            // In the order of the indexes the task is loaded and saved by (0 in process ... 3 needs action).
            this.ComboStatus.Items.Add(GlobalStrings.InProcess);
            this.ComboStatus.Items.Add(GlobalStrings.Completed);
            this.ComboStatus.Items.Add(GlobalStrings.Canceled);
            this.ComboStatus.Items.Add(GlobalStrings.NeedsAction);
        }

        //pulls the passed in message ID and loads its details into the email table
        private void ShowLinkedMessage()
        {
            // The message is searched in the resource owner's mailbox, named as user@domain.
            String userFullName = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
            MessageInfo mInfo = null;

            // Skip the drafts folder so we don't pull a draft copy of this message
            var emailQuery = new EmailSearchQuery(userFullName);
            emailQuery.MessageIDs.Add(txtPassedMessageID.Value);

            // Every folder except drafts is searched. A match in a later folder replaces an
            // earlier one, so the last folder listed with a hit supplies the details.
            foreach (Folder folder in RemoteWrapper.ListFolders(Global.CurrentUser, userFullName))
            {
                if (!folder.Name.EqualsInvariant("drafts"))
                {
                    MessageInfoContainer container = RemoteWrapper.SearchMailbox(Global.CurrentUser, userFullName, folder.Name, emailQuery, -1, -1);

                    if (container.TotalCount > 0)
                    {
                        mInfo = container.Contents[0];
                    }
                }
            }

            if (mInfo == null)
            {
                EmailInfo.Visible = false;
                return;
            }

            //populate the email table
            String to = (mInfo.Recipients.Length > 0 ? mInfo.Recipients[0] : "");

            var result = new StringBuilder();
            // Subject, sender and recipient are HTML-encoded before being written into the
            // literal.
            result.AppendFormat("{0}: {1}<br />", GlobalStrings.Subject, HttpUtility.HtmlEncode(mInfo.Subject));
            result.AppendFormat("{0}: {1}<br />", GlobalStrings.From, HttpUtility.HtmlEncode(mInfo.From));
            result.AppendFormat("{0}: {1}<br />", GlobalStrings.To, HttpUtility.HtmlEncode(to));
            result.AppendFormat("{0}: {1}<br />", GlobalStrings.Date, mInfo.DateSent);
            litEmailInfo.Text = result.ToString();
        }

        /// <summary>
        /// Builds a complete new VTODO from the controls and appends it to the owner's task list.
        /// When editing, it first deletes the old entry and reuses its UID, so the save acts as a
        /// replace. Finally it flags the session, and a startup script refreshes the parent windows
        /// and closes the popup.
        /// </summary>
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                return;
            }

            // A new task gets a GUID in "n" format, 32 hex digits without hyphens.
            String id = Guid.NewGuid().ToString("n"); //create new Event ID

            String user = Request.QueryString["user"];
            if (user == null)
            {
                // Without a "user" parameter, the owner is the account chosen in the drop-down.
                user = lstAccounts.SelectedValue;
            }

            if (!CanWriteTasks(user))
            {
                return;
            }

            //if we are editing get the edited id
            if ((Request.QueryString["edit"] != null) && (Request.QueryString["edit"] != ""))
            {
                id = Request.QueryString["edit"];

                //remove the old task
                DeleteTask(id, user);
            }

            // Read after DeleteTask, which has already written the list back, so the old entry is
            // not in this copy.
            TaskData tData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, user, "");

            TaskEventData tEvent = new TaskEventData();

            //change culture so date conversion works
            CultureInfo language = null;
            Boolean reverted = false;

            try
            {
                language = System.Threading.Thread.CurrentThread.CurrentCulture;
                // With th-TH as the current culture, the thread is switched to en-US while the
                // calendar text is built; reverted records that the original must be put back.
                if (language.ToString().EqualsInvariant("th-TH"))
                {
                    CultureInfo enUS = new CultureInfo("en-US");
                    System.Threading.Thread.CurrentThread.CurrentCulture = enUS;
                    reverted = true;
                }
            }
            catch { }

            VCalendar cal = new VCalendar();
            // Percent and priority are rebuilt from list indexes; for example, index 7 gives 70
            // percent. The created and modified times are the current UTC time, because the task
            // object is new on every save.
            Todo task = new Todo { HtmlBody = true, Summary = SubjectBox.Text, UID = id, Class = ClassTypes.None, Contact = Global.CurrentUser.EmailAddress, Created = new DateTimeZone(DateTime.UtcNow, "UTC"), Description = ckeditor.Text, PercentComplete = this.ComboPercent.SelectedIndex * 10, Priority = this.ComboPriority.SelectedIndex, LastModified = new DateTimeZone(DateTime.UtcNow, "UTC") };

            if(txtPassedMessageID.Value.HasValueTrimmed())
            {
                tEvent.AttachedMessageID = txtPassedMessageID.Value;
            }

            try
            {
                // Checked categories are joined with commas, the same separator the load code
                // splits on. If reading them fails, the task is saved without categories.
                String[] cat = GetCategories();
                StringBuilder catsString = new StringBuilder();
                for (int i = 0; i < cat.Length; i++)
                {
                    if (i > 0)
                    {
                        catsString.Append(",");
                    }
                    catsString.Append(cat[i]);
                }

                task.Categories = catsString.ToString();
            }
            catch
            {/*we dont care if this fails*/}

            // reminder email
            if (ReminderDropDown.SelectedIndex != 0)
            {
                task.AlarmList.Clear();
                task.AlarmList.Add(new Alarm
                {
                    Action = "DISPLAY",
                    Description = GlobalStrings.EmailReminderBody,
                    Summary = "{0}",
                    Trigger = new Alarm.AlarmTrigger(_reminderTimeSpanOptions[ReminderDropDown.SelectedIndex].Negate(), false)
                });
            }

            // Index 0, and any unexpected index, saves as InProgress. Indexes 1–3 follow the item
            // order set in SetLinks.
            switch (ComboStatus.SelectedIndex)
            {
                default: task.Status = EventStatus.InProgress; break;
                case 1: task.Status = EventStatus.Completed; break;
                case 2: task.Status = EventStatus.Cancelled; break;
                case 3: task.Status = EventStatus.NotStarted; break;
            }

            //date start/end
            DateTime start, end;
            this.GetTimes(out start, out end);

            if (start != DateTime.MinValue)
            {
                // Picker times are in the user's zone, so the bias is subtracted to store UTC. An
                // unreadable time is stored as DateTime.MinValue tagged "LOCAL".
                start = start.Subtract(UserInformation.GetUserTimeZoneBias(start));
                task.SetDateStart(new DateTimeZone(start, "UTC"), true);
            }
            else
            {
                task.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
            }

            if (end != DateTime.MinValue)
            {
                end = end.Subtract(UserInformation.GetUserTimeZoneBias(end));
                task.SetDue(new DateTimeZone(end, "UTC"), true); 
            }
            else
            {
                task.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
            }

            cal.TodoList.Add(task);

            cal.Method = MethodTypes.NONE;
            tEvent.Data = cal.ToString();
            tEvent.UID = id;
            // NextEvent is set to the save time.
            tEvent.NextEvent = DateTime.UtcNow;

            tData.Events.Add(tEvent);
            RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, user, "", tData);

            //restore culture
            try
            {
                // The saved culture is put back only if it was switched above.
                if (reverted)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = language;
                }
            }
            catch { }

            // The session flag is set only after UpdateTasks returns.
            Session["TasksViewSaveClicked"] = true; //this will cause the main page to refresh

            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "UpdateParentWindows(); window.close();", true);

        }

        #endregion

        #region Category Methods

        /// <summary>
        /// Reads the checked categories straight from the posted form instead of from the controls.
        /// Each checkbox name is rebuilt from the comma list kept in txtCategories and from a hash
        /// of the user's current category list. If that list changed since the page was rendered,
        /// the hash differs and no boxes match. A non-numeric count or any other failure returns
        /// whatever was collected, possibly nothing.
        /// </summary>
        private string[] GetCategories()
        {
            List<String> categories = new List<string>();
            try
            {
                String[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                int usersCategoriesHash = TextHelper.HashStringArray(usersCategories);

                int categoryCount = int.Parse(txtCategoryCount.Text);
                if (categoryCount == 0)
                {
                    return new string[] { };
                }
                
                string[] possibleCategories = this.txtCategories.Text.Split(',');

                for (int i = 0; i < possibleCategories.Length; i++)
                {
                    // Must produce the same ID format as WriteCategoryCell: hash first, then the
                    // position in txtCategories.
                    string key = string.Format("chkCategory_{1}_{0}", i, usersCategoriesHash);

                    // The checkboxes sit in the same naming container as txtCategoryCount, so
                    // swapping that ID inside its UniqueID gives their posted names. For example,
                    // "prefix$txtCategoryCount" becomes "prefix$chkCategory_<hash>_0". A checked
                    // box posts "on"; an unchecked one posts nothing.
                    string val = Request.Form[this.txtCategoryCount.UniqueID.Replace("txtCategoryCount", key)];
                    if (val != null && val.EqualsInvariant("on"))
                    {
                        categories.Add(possibleCategories[i]);
                    }
                }
            }
            catch { } // don't really care if this happens

            return categories.ToArray();
        }

        /// <summary>
        /// Renders a checkbox for each category from the item's and the user's lists combined. It
        /// checks the item's own categories and marks names missing from the user's list. It also
        /// stores the count and the comma list that GetCategories needs on the next postback.
        /// </summary>
        public void SetCategories(string[] categories, String[] usersCategories)
        {
            // Union removes exact duplicates only. The sort is case-insensitive, and the sorted
            // position of each name becomes its checkbox index.
            List<String> combined = categories.Union(usersCategories).ToList();

            combined.Sort(StringComparer.CurrentCultureIgnoreCase);

            int usersCategoriesHash = TextHelper.HashStringArray(usersCategories);

            StringBuilder allCategories = new StringBuilder();
            // The item's categories are matched trimmed and case-insensitively when deciding which
            // boxes are checked.
            HashSet<string> itemCategories = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

            // Collect the item's categories
            foreach (string cat in categories)
            {
                itemCategories.Add(cat.Trim());
            }

            string[] nonUsersCategories = categories.Except(usersCategories).ToArray(); // categories that are not in the list of users categories
            tblCategories.Rows.Clear();
            // GetCategories only tests this count for zero; the names themselves come from
            // txtCategories.
            txtCategoryCount.Text = (usersCategories.Length + nonUsersCategories.Length).ToString();

            if (combined.Count == 0)
            {
                WriteEmptyCategoriesRow();
            }
            else
            {
                for (int i = 0; i < combined.Count; i += 2)
                {
                    string item1Label = combined[i];
                    bool item1Selected = itemCategories.Contains(item1Label.Trim());
                    // The plain name is recorded before the "not in master list" suffix is added,
                    // so txtCategories holds real category names in checkbox-index order.
                    allCategories.AppendFormat("{0}{1}", i > 0 ? "," : "", item1Label);
                    if (!usersCategories.Contains(item1Label))
                    {
                        item1Label = String.Format("{0} ({1})", item1Label, GlobalStrings.NotInMasterCategoriesList);
                    }

                    if (i + 1 < combined.Count)
                    {
                        string item2Label = combined[i + 1];
                        bool item2Selected = itemCategories.Contains(item2Label.Trim());
                        allCategories.AppendFormat(",{0}", item2Label);
                        if (!usersCategories.Contains(item2Label))
                        {
                            item2Label = String.Format("{0} ({1})", item2Label, GlobalStrings.NotInMasterCategoriesList);
                        }

                        // If we have more than 10 categories, lets add one row per two checkboxes
                        // Otherwise, one checkbox per row
                        if (combined.Count > 10)
                        {
                            WriteTwoCategoriesRow(item1Label, item1Selected, item2Label, item2Selected, i, usersCategoriesHash);
                        }
                        else
                        {
                            WriteSingleCategoryRow(item1Label, item1Selected, i, usersCategoriesHash);
                            WriteSingleCategoryRow(item2Label, item2Selected, i + 1, usersCategoriesHash);
                        }
                    }
                    else
                    {
                        // An odd total leaves the last category alone on its own row.
                        WriteSingleCategoryRow(item1Label, item1Selected, i, usersCategoriesHash);
                    }
                }
            }

            txtCategories.Text = allCategories.ToString();
        }

        /// <summary>
        /// Shown when neither the task nor the user has any category.
        /// </summary>
        private void WriteEmptyCategoriesRow()
        {
            TableRow row = new TableRow();
            TableCell cell = new TableCell();

            cell.Text = GlobalStrings.NoCategories;
            row.Cells.Add(cell);
            tblCategories.Rows.Add(row);
        }

        private void WriteSingleCategoryRow(string category, bool isChecked, int index, int hash)
        {
            TableRow categoryRow = new TableRow();
            WriteCategoryCell(categoryRow, category, isChecked, index, hash);
            tblCategories.Rows.Add(categoryRow);
        }

        private void WriteTwoCategoriesRow(string category1, bool isChecked1, 
            string category2, bool isChecked2, int index, int hash)
        {
            TableRow categoryRow1 = new TableRow();
            WriteCategoryCell(categoryRow1, category1, isChecked1, index, hash);
            WriteCategoryCell(categoryRow1, category2, isChecked2, index + 1, hash);
            tblCategories.Rows.Add(categoryRow1);
        }

        /// <summary>
        /// The checkbox label is sanitized before it is rendered.
        /// </summary>
        private void WriteCategoryCell(TableRow categoryRow, string category, bool isChecked, int index, int hash)
        {
            TableCell cell1 = new TableCell();
            CheckBox cb = new CheckBox();
            // This ID format is what GetCategories reads back from the form.
            cb.ID = String.Format("chkCategory_{1}_{0}",index, hash);
            cb.Text = XSSHelper.SanitizeForHtml(category);
            cb.Checked = isChecked;
            cell1.Controls.Add(cb);
            categoryRow.Cells.Add(cell1);
        }

        #endregion
        #endregion

        #region Control Event Handlers
        //event handler for the status drop down list
        protected void ComboStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            //if the status is completed make the progress gauge at 100%
            if (String.Compare(this.ComboStatus.SelectedValue, GlobalStrings.Completed, true) == 0)
            {
                // The status and percent lists are kept consistent: Completed forces 100 percent,
                // and NeedsAction forces 0.
                this.ComboPercent.SelectedValue = "100";
            }
            else if (String.Compare(this.ComboStatus.SelectedValue, GlobalStrings.NeedsAction, true) == 0)
            {
                this.ComboPercent.SelectedValue = "0";
            }
        }

        //event handler for the progress drop down list
        protected void ComboPercent_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A percent of 100 marks the task Completed, and 0 marks it NeedsAction. Any other
            // value moves a NeedsAction task to InProcess and leaves other statuses as they are.
            if (String.Compare(this.ComboPercent.SelectedValue, "100") == 0)
            {
                this.ComboStatus.SelectedValue = GlobalStrings.Completed;
            }
            else if (String.Compare(this.ComboPercent.SelectedValue, "0") == 0)
            {
                this.ComboStatus.SelectedValue = GlobalStrings.NeedsAction;
            }
            else if (String.Compare(this.ComboStatus.SelectedValue, GlobalStrings.NeedsAction, true) == 0)
            {
                this.ComboStatus.SelectedValue = GlobalStrings.InProcess;
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
