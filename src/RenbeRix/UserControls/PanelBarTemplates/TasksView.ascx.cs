/*
 * Code-behind for a panel that lists the current user's tasks, plus tasks from shared task lists,
 * in one paged grid. Filter, sort and source choices live in a per-session TasksMetaData object,
 * read through GetTasksMetaData on every request. Page_Load seeds the sources and may build the
 * grid. The menu, search and delete handlers change the metadata and then call GenerateGrid again,
 * and OnPreRender copies the metadata back into the menu check states. GenerateGrid and
 * GetGridDataSource are static and rely only on the session key, so they work without a control
 * instance. GetGridDataSource loads each shown account's tasks, then filters, counts, sorts and
 * pages them.
 */
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Sharing;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using EvbeDex.Web.WebServices.ExtJS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GridColumn;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Web.WebControls.Controls;
using MenuClickedEventArgs = EvbeDex.Web.WebControls.MenuClickedEventArgs;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.UserControls.PanelBarTemplates
{
	public partial class TasksView : ZallaLioPanelItem
	{
        #region Classes
        /// <summary>
        /// Holds the view state that survives between requests under one session key. It is marked
        /// serializable so it can be kept in session state.
        /// </summary>
        [Serializable]
        public class TasksMetaData
        {
            public string SkinPath;
            /// <summary>
            /// One of "subject", "due", "percent" or "priority". Any other value leaves the rows in
            /// fetch order. Page_Load sets "subject" when this is empty.
            /// </summary>
            public string SortType;
            public bool SortAscending;
            public string Category;
            public string SearchString;
            public bool ShowCompleted;
            public bool ShowIncomplete;
            /// <summary>
            /// The source kept visible when overlay is turned off. RemoveOverlays falls back to the
            /// first account key when this is null.
            /// </summary>
            public string LastClickedItem;
            /// <summary>
            /// When false, only one source may be shown at a time. Page_Load reloads this from the
            /// user's stored overlay setting on every request.
            /// </summary>
            public bool OverlayTasks = true;

            /// <summary>
            /// Maps each source's owner username to whether its tasks are shown. LoadSources adds a
            /// key only when it is missing, so toggles made in this session win over the stored
            /// settings.
            /// </summary>
            public Dictionary<string, bool> Accounts = new Dictionary<string, bool>();
        }

		/// <summary>
		/// One grid row built from a parsed to-do. The lower-case string properties are display
		/// text that combines a label with the typed value behind it.
		/// </summary>
		public class TaskInfo
		{
			public string Guid { get; set; }
			public string Owner { get; set; }
            public string subject { get; set; }
            public string status { get; set; }
		    public string percent { get { return $"{GlobalStrings.Percent}: {percentnum}"; }}
		    public int percentnum { get; set; }
		    public int PriorityNum { get; set; }
		    public string priority { get { return $"{GlobalStrings.Priority}: {PriorityNum}";}}
		    /// <summary>
		    /// Derived from ReminderTS, which is zero when the task has no alarm.
		    /// </summary>
		    public string reminder { get { return new TimeSpanMinutesOnly(ReminderTS).ToString(); } }
            public TimeSpan ReminderTS { get; set; }
            public string description { get; set; }
            public DateTime DueDate { get; set; }

            public string date { get { return $"{GlobalStrings.Due}: {DateStr(DueDate)}"; } }

            public DateTime BeginDate { get; set; }

            public string startdate { get { return $"{GlobalStrings.Start}: {DateStr(BeginDate)}"; } }

            public string[] Categories { get; set; }
            /// <summary>
            /// Bound to the checkbox column, so checked rows come back as "owner|uid", for example
            /// "bob|1234". btnDelete_Click splits on the first '|' to route each deletion.
            /// </summary>
            public string MenuID => $"{Owner}|{Guid}";
            public string Account { get; set; }
            /// <summary>
            /// Kept private. Only FromTask uses it, to shift the due date.
            /// </summary>
            private TimeSpan bias { get; set; }

			public string DateStr(DateTime datetime)
			{
				// "g" is the general short date and time pattern of the current culture.
				return datetime.ToString("g");
			}

            /// <summary>
            /// Converts a to-do into a row. Dates are shifted by the user's zone bias, status
            /// becomes a localized label, and the owner and account label are added.
            /// </summary>
            public static TaskInfo FromTask(VCalendar vc, Todo task, string owner, string friendlyName)
			{
				var item = new TaskInfo();
				item.Guid = task.UID;
				item.subject = task.Summary;
				// Each date takes the bias for its own day, so due and start dates may use
				// different offsets when they fall on opposite sides of a time zone change.
				item.bias = UserInformation.GetUserTimeZoneBias(task.Due.Date);
				item.DueDate = vc.Adjust(task.Due, item.bias);
				item.BeginDate = vc.Adjust(task.DateStart, UserInformation.GetUserTimeZoneBias(task.DateStart.Date));

				if (task.AlarmList.Count == 0)
				{
				    item.ReminderTS = TimeSpan.Zero;
				}
				else
				{
				    // Each alarm overwrites ReminderTS, so the last alarm in the list wins. The
				    // trigger is negated, so an alarm set 15 minutes before the task gives a
				    // positive 15-minute reminder.
				    foreach (var alarm in task.AlarmList)
				    {
				        item.ReminderTS = alarm.Trigger.Relative.Negate();
				    }
				}

				switch (task.Status)
			    {
			        case EventStatus.NotStarted:
			            item.status = GlobalStrings.NeedsAction;
			            break;
			        case EventStatus.InProgress:
			            item.status = GlobalStrings.InProcess;
			            break;
			        case EventStatus.Completed:
			            item.status = GlobalStrings.Completed;
			            break;
			        case EventStatus.Cancelled:
			            item.status = GlobalStrings.Canceled;
			            break;
			        // Any other status leaves status null.
			        default:
			            break;
			    }
				item.percentnum = task.PercentComplete;
                item.description = task.Description;
				item.PriorityNum = task.Priority;
				item.Owner = owner;
			    item.Account = $"{GlobalStrings.Account}: {friendlyName}";

                // The task's comma-separated category text becomes an array. GetGridDataSource
                // matches the category filter against this array.
                item.Categories = task.Categories.SplitAndTrim(',');

                return item;
			}
		}
		#endregion
        /// <summary>
        /// Share connectors for tasks, cached by SharedResources for the life of this control
        /// instance.
        /// </summary>
        private ShareConnectorData[] _resources;
        #region Properties

        public string ResourceOwner
        {
            get { return Global.CurrentUser.EmailAddress; }
        }

        public string SkinPath { get { return WebPath.VirtualSkinPath + Page.Theme + "/"; } }
        #endregion

        #region events
        /// <summary>
        /// Wires the grid's range-selection callback and the menu, search and delete events before
        /// the base init runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
		{
			grdTasks.GetUidsFunc = GetUids;
			lnkFilter.Click += btnRefresh_Click;
			searchBarTasks.DoSearch += btnFilter_Click;
			searchBarTasks.ClearSearch += btnClear_Click;

			btnDelete.Click += btnDelete_Click;
			menuTasks.Clicked += menuTasks_Clicked;
			menuTasksSourceTitle.Clicked += menuTasksSourceTitle_Clicked;

			base.OnInit(e);
		}

        public string GetNewTaskUrl()
        {
            return "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/frmTask.aspx', 600, 400);";
        }

        /// <summary>
        /// Resolves a shift-click range into UIDs. It takes the full filtered and sorted list (rows
        /// 0 to int.MaxValue, clamped to the count) so positions match what the grid shows. For the
        /// UIDs [a,b,c,d] with start b and end d, GetRange(1,3) returns b, c and d. If either end
        /// is missing or the ends are reversed, the result is empty.
        /// </summary>
        private List<string> GetUids(string start, string end, bool all)
        {
            int virtualCount;
            long lastupdate;

            var uids = GetGridDataSource(SessionKey, out virtualCount, out lastupdate, 0, int.MaxValue).Select(n => n.Guid).ToList();
            if (all)
                return uids;

            int startIndex = uids.IndexOf(start);
            int endIndex = uids.IndexOf(end);
            if (startIndex == -1 || endIndex == -1 || startIndex > endIndex)
                return new List<string>();

            return uids.GetRange(startIndex, endIndex - startIndex + 1);
        }

        /// <summary>
        /// Deletes the checked tasks. Rows carrying "owner|uid" are grouped by owner. Bare UIDs are
        /// looked up in every shown account. The grid is then rebuilt and the count label
        /// refreshed.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            var metadata = GetTasksMetaData(SessionKey);
            var shares = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks);
            Dictionary<string, List<string>> ownerCheckedRows = new Dictionary<string, List<string>>();
            List<string> selfCheckedRows = new List<string>();
            foreach (var checkedRow in grdTasks.CheckedRows)
            {
                if (checkedRow.IndexOf('|') == -1)
                {
                    // This is a current user task
                    selfCheckedRows.Add(checkedRow);
                }
                else
                {
                    string owner = checkedRow.Split('|')[0];
                    string guid = checkedRow.Split('|')[1];
                    if (!ownerCheckedRows.ContainsKey(owner))
                    {
                        ownerCheckedRows.Add(owner, new List<string>());
                    }
                    ownerCheckedRows[owner].Add(guid);
                }
            }


            // A shared owner needs Full access. An owner with no share connector is handled only
            // when it is the current user. Any other owner is skipped.
            foreach (var kvp in ownerCheckedRows)
            {
                string owner = kvp.Key;
                string ownerEmail = $"{owner}@{Global.CurrentUser.Domain}";
                ShareConnectorData share = shares.FirstOrDefault(p => p.OwnerUsername == owner);

                if (share != null)
                {
                    if (share.Access < ShareAccess.Full)
                        continue;
                }
                else if (!owner.EqualsInvariant(Global.CurrentUser.UserName))
                {
                    continue;
                }

                var taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, owner, "");
                // The loop walks a clone so matching events can be removed from the real list
                // while iterating. Each removal is reported through OnDeletedTask before the whole
                // list is written back.
                foreach (TaskEventData evnt in taskData.Events.Clone())
                {
                    foreach (var guid in kvp.Value)
                    {
                        if (evnt.UID.EqualsInvariant(guid))
                        {
                            taskData.Events.Remove(evnt);
                            RemoteWrapper.OnDeletedTask(Global.CurrentUser, ownerEmail, guid);
                        }
                    }
                }
                // The list is written back for every owner that passes the access check, even when
                // no UID matched.
                RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, owner, "", taskData);
            }


            // Bare UIDs carry no owner, so each shown account is searched in turn.
            if (selfCheckedRows.Count > 0)
            {
                foreach (var kvp in metadata.Accounts)
                {
                    //  Only check for data with existing checkmarks
                    if (kvp.Value)
                    {
                        bool taskDataChanged = false;
                        string owner = kvp.Key;
                        string ownerEmail = $"{owner}@{Global.CurrentUser.Domain}";

                        ShareConnectorData share = shares.FirstOrDefault(p => p.OwnerUsername == kvp.Key);
                        if (share != null)
                        {
                            if (share.Access < ShareAccess.Full)
                                continue;
                        }

                        var taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, owner, "");
                        var cloneEvents = taskData.Events.Clone();
                        // The inner loop walks this copy, so removing found UIDs from
                        // selfCheckedRows does not disturb it. A UID deleted from one account is
                        // then not looked for again in the accounts after it.
                        var selfTodelete = new List<string>(selfCheckedRows);
                        foreach (TaskEventData evnt in cloneEvents)
                        {
                            foreach (var guid in selfTodelete)
                            {
                                if (evnt.UID.EqualsInvariant(guid))
                                {
                                    if (!taskDataChanged)
                                    {
                                        taskDataChanged = true;
                                    }
                                    taskData.Events.Remove(evnt);
                                    RemoteWrapper.OnDeletedTask(Global.CurrentUser, ownerEmail, guid);
                                    selfCheckedRows.Remove(guid);
                                }
                            }
                        }
                        // Settings are saved only for accounts that actually lost a task.
                        if (taskDataChanged)
                        {
                            RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, owner, "", taskData);
                        }
                    }
                }
            }
            grdTasks.ClearInternalCheckedRows();
            GenerateGrid(grdTasks, false, SessionKey);
            lblCount.Text = grdTasks.TotalRows.ToString();
            
        }

		private void btnClear_Click(object sender, EventArgs e)
		{
			var metadata = GetTasksMetaData(SessionKey);

			// Clears both the search box and the stored search, so the rebuilt grid is no longer
			// text-filtered.
			searchBarTasks.TextBox.Text = metadata.SearchString = "";
			GenerateGrid(grdTasks, false, SessionKey);
			lblCount.Text = grdTasks.TotalRows.ToString();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			// Keep the category filter when searching
			var metadata = GetTasksMetaData(SessionKey);
			// The hidden field carries the category chosen on the client side into the metadata
			// before the grid is rebuilt.
			metadata.Category = hfCatFilter.Value;

			grdTasks.UseAutoFocus = false;
			GenerateGrid(grdTasks, false, SessionKey);
			lblCount.Text = grdTasks.TotalRows.ToString();
		}

		private void btnFilter_Click(object sender, EventArgs e)
		{
            var metadata = GetTasksMetaData(SessionKey);

			// Keep the category filter when searching
			metadata.Category = hfCatFilter.Value;
			metadata.SearchString = searchBarTasks.TextBox.Text;

			grdTasks.UseAutoFocus = false;
			GenerateGrid(grdTasks, false, SessionKey);
			lblCount.Text = grdTasks.TotalRows.ToString();
		}


		/// <summary>
		/// Toggles a task source on or off. It enforces single-source mode when overlay is off,
		/// resets the category filter and checked rows, and rebuilds the grid and actions.
		/// </summary>
		private void menuTasksSourceTitle_Clicked(object sender, MenuClickedEventArgs args)
		{
			var metadata = GetTasksMetaData(SessionKey);
			UpdateSource(args.ClickedItem.Value, metadata);
			if (!metadata.OverlayTasks)
			{
				RemoveOverlays();
			}
			metadata.Category = "";
			
			grdTasks.ClearInternalCheckedRows();
			GenerateGrid(grdTasks, false, SessionKey);
			lblCount.Text = grdTasks.TotalRows.ToString();
			btnNewTask.NavigateUrl = NewTaskUrl;

			CreateActionsMenu();
			HideMenuItems();
		}

        /// <summary>
        /// Flips one source's visibility and stores the change. The key must already be in
        /// Accounts, because the value is read after the toggle. A source that becomes visible is
        /// remembered as LastClickedItem.
        /// </summary>
        private static void UpdateSource(string key, TasksMetaData metadata)
        {
            if (metadata.Accounts.ContainsKey(key))
            {
                metadata.Accounts[key] = !metadata.Accounts[key];
            }
            if (metadata.Accounts[key])
            {
                metadata.LastClickedItem = key;
            }

            // The user's own tasks are persisted through the default tasks view setting. Mail
            // settings are saved only when the flag really changes.
            if (key.EqualsInvariant(Global.CurrentUser.UserName))
            {
                var umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var selfShareData =
                    umsd.CalendarSettings.ViewSettings.FirstOrDefault(
                        p => p.Type == ShareType.Tasks && p.IsDefault);
                if (selfShareData != null && selfShareData.ShowInTasks != metadata.Accounts[key])
                {
                    selfShareData.ShowInTasks = metadata.Accounts[key];
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
                }
            }
            else
            {
                // Another owner's source is persisted by setting ShowInTasks on the available
                // share and reconnecting to it.
                var share = RemoteWrapper.GetAvailableShare(Global.CurrentUser, key, SharingItem.Tasks, "Tasks_");
                if (share != null && share.ShowInTasks != metadata.Accounts[key])
                {
                    share.ShowInTasks = metadata.Accounts[key];
                    RemoteWrapper.ConnectToShare(Global.CurrentUser, share);
                }
            }
        }

        private void HideMenuItems()
        {
            ShareInfo.Visible = false;
        }

        private void menuTasks_Clicked(object sender, MenuClickedEventArgs args)
		{
			TasksMetaData metadata = GetTasksMetaData(SessionKey);

			// Values are compared in lower case. Sort direction and sort type are separate items,
			// so picking one leaves the other as it was.
			switch (args.ClickedItem.Value.ToLowerInvariant())
			{
				case "sortasc":
					metadata.SortAscending = true;
					break;
				case "sortdesc":
					metadata.SortAscending = false;
					break;
				case "sortsubject":
					metadata.SortType = "subject";
					break;
                case "sortdue":
			        metadata.SortType = "due";
			        break;
                case "sortpercent":
			        metadata.SortType = "percent";
			        break;
                case "sortpriority":
			        metadata.SortType = "priority";
			        break;
				case "showincomplete":
					metadata.ShowIncomplete = !metadata.ShowIncomplete;
					break;
				case "showcompleted":
					metadata.ShowCompleted = !metadata.ShowCompleted;
					break;
				// Restores both completion filters and drops the category filter from both the
				// hidden field and the metadata.
				case "clear":
					// clear the filter
					metadata.ShowIncomplete = true;
					metadata.ShowCompleted = true;
					hfCatFilter.Value = null;
					metadata.Category = "";
					break;
				case "allcategories":
					metadata.Category = "";
					break;
				case "nocategories":
					metadata.Category = "@@NOCATEGORY@@";
					break;
				case "overlaytasks":
					// The new overlay choice is saved to the user's settings right away, because
					// Page_Load reloads it from there on each request.
					metadata.OverlayTasks = !metadata.OverlayTasks;
					SaveOverlaySettings(metadata.OverlayTasks);
					if (!metadata.OverlayTasks)
					{
						RemoveOverlays();
					}
					break;
				default:
					// Category items carry a leading "*". For example, "*Work" sets the filter to
					// "Work".
					if (args.ClickedItem.Value.StartsWith("*"))
					{
						metadata.Category = args.ClickedItem.Value.Substring(1);
					}
					break;

			}

			GenerateGrid(grdTasks, false, SessionKey);
			lblCount.Text = grdTasks.TotalRows.ToString();
		}

		private void SaveOverlaySettings(bool overlay)
		{
			var umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			var overlays = umsd.CalendarSettings.OverlaySettings;

			overlays.Tasks = overlay;

			RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
		}

		/// <summary>
		/// Reduces the shown sources to LastClickedItem by toggling off every other visible one.
		/// For example, with {me:true, bob:true, ann:false} and bob last clicked, only me is
		/// toggled, leaving bob alone. The keys are copied first, because UpdateSource changes the
		/// dictionary's values during the loop.
		/// </summary>
		private void RemoveOverlays()
		{
			var metadata = GetTasksMetaData(SessionKey);
			List<string> accounts = new List<string>(metadata.Accounts.Keys);
            if (metadata.LastClickedItem == null)
            {
                metadata.LastClickedItem = accounts[0];
            }
			foreach (var account in accounts )
			{
				if (metadata.Accounts[account] && account != metadata.LastClickedItem)
				{
					UpdateSource(account, metadata);
				}
			}
		}

		/// <summary>
		/// Syncs the menu check marks with the metadata after all event handlers have run, so they
		/// show the final state for this request.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			TasksMetaData metadata = GetTasksMetaData(SessionKey);

			menuTasksSource.Text = GlobalStrings.MyTasks;

            SetupOutlookButton();

			menuTasksSortAsc.Checked = metadata.SortAscending;
			// The two direction items are mutually exclusive, so descending is checked exactly
			// when ascending is not.
			menuTasksSortDesc.Checked = !menuTasksSortAsc.Checked;

			menuOverlay.Checked = metadata.OverlayTasks;

			string sortType = metadata.SortType.ToLowerInvariant();
		    switch (sortType)
            {
                case "subject":
                    menuTasksSortText.Checked = true;
                    break;
			    case "due":
			        menuTasksSortDue.Checked = true;
                    break;
                case "percent":
			        menuTasksSortPercent.Checked = true;
                    break;
                case "priority":
			        menuTasksSortPriority.Checked = true;
                    break;
			}

			// Only items whose value is a known account get their check mark from Accounts.
			foreach (MenuItem menuItem in menuTasksSource.Items)
			{
				if (metadata.Accounts.ContainsKey(menuItem.Value))
				{
					menuItem.Checked = metadata.Accounts[menuItem.Value];
				}
			}
			

			base.OnPreRender(e);
		}

		/// <summary>
		/// Loads the overlay setting and the sources, restores the grid selection when the panel is
		/// reloaded, and then rebuilds the grid unless a delete postback is pending.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			TasksMetaData metadata = GetTasksMetaData(SessionKey);

			var umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			metadata.OverlayTasks = umsd.CalendarSettings.OverlaySettings.Tasks;

			menuSelectAll.ClientSideCommand = "SelectAll();";
			menuTasksFilterCategory.ClientSideCommand = "SpawnCategoryModal();";

			// Must run before the grid is built, because it adds the Accounts keys that
			// GetGridDataSource reads.
			LoadSources();

			string lastuid;
			// On a reload after a save with no remembered UID, the grid picks a row itself.
			// Without the save flag, the remembered UID is put back as a checked row and
			// auto-select is turned off.
			if (IsPanelLoaded("Tasks", out lastuid))
			{
				if (HttpContext.Current.Session["TasksViewSaveClicked"] != null)
				{
					if (string.IsNullOrEmpty(lastuid))
					{
						grdTasks.UseAutoSelect = true;
					}
					HttpContext.Current.Session.Remove("TasksViewSaveClicked");
				}
				else
				{
					grdTasks._actualCheckedRows.Add(lastuid);
					grdTasks.UseAutoSelect = false;
				}
			}

			// On a postback, the delete flag keeps the current filters and grid through this load.
			// GenerateGrid removes the flag and clears the checked rows. A first load has no filters
			// to keep and builds the grid.
			if (HttpContext.Current.Session["TasksViewDeleteClicked"] == null || !IsPostBack)
			{
				metadata.Category = "";
				metadata.SkinPath = SkinPath;
				if (metadata.SortType.IsNullOrEmpty())
					metadata.SortType = "subject";
				// Without the delete flag, every load resets category, completion filters and sort
				// direction, and a first load the search. Only the sort type survives.
				metadata.SortAscending = false;
				metadata.ShowCompleted = true;
				metadata.ShowIncomplete = true;
				if (!IsPostBack)
				{
					metadata.SearchString = "";
					searchBarTasks.TextBox.Text = metadata.SearchString;
				}
				GenerateGrid(grdTasks, false, SessionKey);
				lblCount.Text = grdTasks.TotalRows.ToString();
			}

			btnNewTask.NavigateUrl = NewTaskUrl;
			CreateActionsMenu();

		 	contextTasks.CreateContext(grdTasks, menuDelete);
			HideMenuItems();
		}


		/// <summary>
		/// Script URL used by the New Task button. It opens the task form in the parent window.
		/// </summary>
		public string NewTaskUrl
		{
			get
			{
                return string.Format("javascript:parent.OpenNewMessage('{0}Main/frmTask.aspx', 800, 600);", WebPath.VirtualAppPath);
			}
		}

	    private void SetupOutlookButton()
	    {
	        // The menu item is hidden without enterprise licensing, but its client command is set
	        // either way.
	        if (!LicensingHelper.Details.HasEnterpriseFunctionality)
	        { menuAddToOutlook.Visible = false; } 
            menuAddToOutlook.ClientSideCommand = string.Format("javascript: OpenPopup('{0}')", "tasks");
	    }

        private void CreateActionsMenu()
        {
            // The context menu's delete reuses the delete button's script, so both take the same
            // path to btnDelete_Click.
            menuDelete.ClientSideCommand = btnDelete.GetDeleteScript();
        }

    #endregion

        /// <summary>
        /// Adds a menu item for the user's own tasks and, when enterprise sharing is on for the
        /// domain, one for each task share. It seeds Accounts for any source not already tracked in
        /// this session.
        /// </summary>
        private void LoadSources()
		{
            var metadata = GetTasksMetaData(SessionKey);
			UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // This is a lazy query over ViewSettings. When PopulateDefaultTasks adds a default
            // entry, the FirstOrDefault below re-reads the list and finds it.
            var selfSettings = umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Tasks);
            if (selfSettings.Count() == 0)
            {
                PopulateDefaultTasks(umsd); //view setting
            }

			MenuItem menuSelfCal = new MenuItem() { ID="menuSourceSelf", Mode = MenuItem.Modes.Child, Text = GlobalStrings.MyTasks, Value = Global.CurrentUser.UserName };
			menuTasksSource.Items.Add(menuSelfCal);

            if (!metadata.Accounts.ContainsKey(menuSelfCal.Value))
            {
                CalendarTaskViewSettings selfViewSettings = selfSettings.FirstOrDefault(p => p.IsDefault);
                metadata.Accounts.Add(menuSelfCal.Value, selfViewSettings.ShowInTasks);
            }
            DomainSettingsData dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			if (CustomMailPage.HasEnterpriseFunctionality && dsd.SharedTasks)
			{
				foreach (ShareConnectorData share in SharedResources)
				{
					// The menu value is the share owner's username, which is also the Accounts key
					// and the owner passed to GetTasks.
					MenuItem menu = new MenuItem() { ID = "menuShare" + share.OwnerUsername, Mode = MenuItem.Modes.Child, Text = string.Format("{0} ({1})", share.FriendlyName, GlobalString("@Sharing_" + share.Access)), Value = share.OwnerUsername };
					menuTasksSource.Items.Add(menu);

                    if (!metadata.Accounts.ContainsKey(menu.Value))
                    {
					    metadata.Accounts.Add(menu.Value, share.ShowInTasks);
                    }
				}
            }
		}


        /// <summary>
        /// Creates default tasks view settings, shown in both calendar and tasks: one for the
        /// user's own list and one for each task share whose access is not None. It saves them to
        /// the user's mail settings.
        /// </summary>
        private void PopulateDefaultTasks(UserMailSettingsData umsd)
        {
            CalendarTaskViewSettings viewSettings = new CalendarTaskViewSettings()
            {
                Type = ShareType.Tasks,
                UID = UserCache.GetUsersTasks(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "").UniqueID,
                FriendlyName = GlobalStrings.MyTasks,
                CalendarViewColor = "#7FC56F",
                ShowInCalendar = true,
                ShowInTasks = true,
                IsDefault = true
            };
            umsd.CalendarSettings.ViewSettings.Add(viewSettings);
            DomainSettingsData dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            if (dsd.SharedTasks)
            {
                var shares = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks);
                foreach (var share in shares)
                {
                    if (share.Access == ShareAccess.None)
                    {
                        continue;
                    }
                    viewSettings = new CalendarTaskViewSettings()
                    {
                        Type = ShareType.Tasks,
                        UID = share.ItemID,
                        FriendlyName = share.FriendlyName,
                        CalendarViewColor = share.CalendarColor,
                        ShowInCalendar = true,
                        ShowInTasks = true,
                        IsDefault = true
                    };
                    umsd.CalendarSettings.ViewSettings.Add(viewSettings);
                }
            }
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }

        /// <summary>
        /// Rebuilds the grid's columns and its first data window from the session metadata. It
        /// clears a pending delete flag together with the checked rows, and sets up the web service
        /// the grid calls to page in more rows.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid grdTasks, bool isCallback, string sessionKey)
        {
            TasksMetaData metadata = GetTasksMetaData(sessionKey);
            if (HttpContext.Current.Session["TasksViewDeleteClicked"] != null)
            {
                HttpContext.Current.Session.Remove("TasksViewDeleteClicked");
                grdTasks.ClearInternalCheckedRows();
            }
            grdTasks.ShowHeader = false;
            grdTasks.Columns.Clear();
            grdTasks.EmptyPreviewUrl = WebPath.VirtualAppPath + "Main/frmEmptyPreviewOuter.aspx?type=tasks";
            // The checkbox column binds MenuID, so checked values have the form "owner|uid".
            grdTasks.AddColumn(new HGCheckBoxColumn("MenuID"));

            TasksColumnFactory tasksColumnFactory = new TasksColumnFactory();

            grdTasks.AddColumn(new HGMultiLineData(tasksColumnFactory.GenerateMultiLineString(), new[]{new HGMultiLineData.HGMultiHeaderItem("Task")}) { CssClass = "emphasize", HorizontalAlign = HorizontalAlign.Left, InsertWBRs = false, MinWidth = new Unit(100, UnitType.Pixel), MaxWidth = new Unit(400, UnitType.Pixel), HtmlEncode = true, HideOverflow = true, NoDataStrings = tasksColumnFactory.GenerateEmptyStringValues() });

            // Owner is passed together with the guid, so the view and edit forms can open tasks
            // from other owners' lists.
            HGUrlColumn urlColumn = new HGUrlColumn("Guid,Owner", WebPath.VirtualAppPath + "Main/frmTaskView.aspx?guid={0}&user={1}&mapped=true") { UrlEncode = true };
            grdTasks.AddColumn(urlColumn);
            grdTasks.PreviewUrlColumn = urlColumn;


			grdTasks.PreviewPaneCallback = "NavPreviewPane";

            urlColumn = new HGUrlColumn("Guid,Owner", WebPath.VirtualAppPath + "Main/frmTask.aspx?edit={0}&user={1}&mapped=true") { UrlEncode = true };
            grdTasks.AddColumn(urlColumn);
            grdTasks.DoubleClickUrlColumn = urlColumn;

			grdTasks.DoubleClickCallback = "DoubleClick";

            //Generate Grid----
            int startRow = grdTasks.VisibleRow - 50;
            int endRow = grdTasks.VisibleRow + 75;
            if (startRow < 0)
                startRow = 0;
            int virtualCount;
            long lastUpdate;

            grdTasks.DataSource = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startRow, endRow);
            grdTasks.dirtyKey = lastUpdate.ToString();

            grdTasks.SessionKey = sessionKey;
            grdTasks.WebService = typeof(svcSuperHyperGrid) + ".GetData";
            grdTasks.WebServiceKey = "TasksView";
            grdTasks.StartRow = startRow;
            // TotalRows is the filtered count of all rows, not just this window, so the grid can
            // size its virtual scroll area.
            grdTasks.TotalRows = virtualCount;

            grdTasks.DataBind();

            return grdTasks;
        }

        /// <summary>
        /// Returns rows startRow to endRow of the filtered, sorted union of every shown account's
        /// tasks. virtualCount is set to the filtered total before paging.
        /// </summary>
        public static List<TaskInfo> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            virtualCount = 0;
            lastUpdate = 0;
            var metadata = GetTasksMetaData(sessionKey);

            var tasksInfoCollection = new List<TaskInfo>();

            var shares = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks);
            foreach (var kvp in metadata.Accounts)
            {
                if (kvp.Value)
                {
                    // Keys added by LoadSources contain no '|', so the whole key is used as the
                    // owner. For example, "bob" gives "bob".
                    string owner = kvp.Key.Split('|')[0];
                    
                    string friendlyName;
                    if (kvp.Key == Global.CurrentUser.UserName)
                        friendlyName = GlobalStrings.MyTasks;
                     else
                        friendlyName = shares.FirstOrDefault(p => p.OwnerUsername == owner).FriendlyName;

                    foreach (var task in GetTasks(metadata, owner, friendlyName))
                    {
                        // The search is a substring match on the subject only, using the invariant
                        // comparison of ContainsInvariant.
                        if (metadata.SearchString.HasValue()
                            && !task.subject.ContainsInvariant(metadata.SearchString))
                            continue;

                        if (metadata.Category.HasValue())
                        {
                            if (metadata.Category == "@@NOCATEGORY@@")
                            {
                                if (task.Categories.Length == 0)
                                {
                                    tasksInfoCollection.Add(task);
                                }
                            }
                            else
                            {
                                
                                // Array Contains uses default string equality, so a category must
                                // match exactly, including case.
                                if (task.Categories.Contains(metadata.Category))
                                    tasksInfoCollection.Add(task);
                            }
                        }
                        else
                        {
                            tasksInfoCollection.Add(task);
                        }
                    }

                }
            }

            

            // New virtual count after filters
            virtualCount = tasksInfoCollection.Count;
            // For 40 rows with a window of 0 to 125, endRow is clamped to 40 and all 40 rows are
            // taken. GetUids passes int.MaxValue and gets every row this way.
            if (startRow < 0)
                startRow = 0;
            if (endRow > tasksInfoCollection.Count)
                endRow = virtualCount;


            // The sort runs after counting and before paging, so each window is cut from the fully
            // sorted list.
            if (metadata.SortType.EqualsInvariant("subject"))
            {
                if (metadata.SortAscending)
                    tasksInfoCollection = tasksInfoCollection.OrderBy(n => n.subject).ToList();
                else
                    tasksInfoCollection = tasksInfoCollection.OrderByDescending(n => n.subject).ToList();
            }
            if (metadata.SortType.EqualsInvariant("due"))
            {
                if (metadata.SortAscending)
                    tasksInfoCollection = tasksInfoCollection.OrderBy(n => n.DueDate).ToList();
                else
                    tasksInfoCollection = tasksInfoCollection.OrderByDescending(n => n.DueDate).ToList();
            }
            if (metadata.SortType.EqualsInvariant("priority"))
            {
                if (metadata.SortAscending)
                    tasksInfoCollection = tasksInfoCollection.OrderBy(n => n.PriorityNum).ToList();
                else
                    tasksInfoCollection = tasksInfoCollection.OrderByDescending(n => n.PriorityNum).ToList();
            }
            if (metadata.SortType.EqualsInvariant("percent"))
            {
                if (metadata.SortAscending)
                    tasksInfoCollection = tasksInfoCollection.OrderBy(n => n.percentnum).ToList();
                else
                    tasksInfoCollection = tasksInfoCollection.OrderByDescending(n => n.percentnum).ToList();
            }

            // If startRow is at or past endRow, Take gets zero or a negative count and returns no
            // rows.
            return tasksInfoCollection.Skip(startRow).Take(endRow - startRow).ToList();
        }

        /// <summary>
        /// Loads one account's stored tasks. It parses each event's iCalendar data, keeps only the
        /// first to-do, applies the completion filters and turns the rest into rows.
        /// </summary>
        private static List<TaskInfo> GetTasks(TasksMetaData metadata, string account, string accountFriendlyName)
        {
            List<TaskInfo> tasksList = new List<TaskInfo>();
            TaskData taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, account, string.Empty);

            foreach (var taskEventData in taskData.Events)
            {
                var vCal = VCalendar.Parse(taskEventData.Data);
                var task = vCal.TodoList[0];
                if (!metadata.ShowCompleted && task.Status == EventStatus.Completed)
                {
                    continue;
                }

                if (!metadata.ShowIncomplete && task.Status != EventStatus.Completed)
                {
                    continue;
                }
                
                // When the parsed to-do has no UID, the stored event's UID is used, so MenuID and
                // the preview URLs still identify the task.
                if (!task.UID.HasValue())
                {
                    task.UID = taskEventData.UID;
                }

                tasksList.Add(TaskInfo.FromTask(vCal, task, account, accountFriendlyName));
            }
            return tasksList;
        }

        /// <summary>
        /// Fetched once per control instance, on first use, and then reused.
        /// </summary>
        private ShareConnectorData[] SharedResources
        {
            get
            {
                if (_resources == null)
                {
                    _resources = UserCache.GetUsersShareConnectors(Global.CurrentUser)
                        .Where(share => share.ShareType == SharingItem.Tasks)
                        .ToArray();
                }
                return _resources;
            }
        }

        #region static methods

        /// <summary>
        /// Returns the session-scoped metadata for this key. On first access it creates an empty
        /// instance and stores it, so callers never get null and all share the same object within a
        /// session.
        /// </summary>
        public static TasksMetaData GetTasksMetaData(string sessionKey)
        {
            TasksMetaData metadata = HttpContext.Current.Session["TasksSection" + sessionKey] as TasksMetaData;

            if (metadata == null)
            {
                metadata = new TasksMetaData();
                HttpContext.Current.Session["TasksSection" + sessionKey] = metadata;
            }

            return metadata;
        }

        #endregion
    }
}
