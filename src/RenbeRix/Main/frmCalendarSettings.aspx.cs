/*
 * Backs a calendar settings page where the current user edits calendar options, sets per-day
 * business hours and manages a grid of their calendars, task lists, shared items and rooms. OnInit
 * fills the business-hour controls and wires the handlers. Page_Load fills the option controls
 * only on the first request and builds the grid. Save writes every option back through
 * RemoteWrapper, and Delete removes or disconnects the checked rows, which it parses from
 * "Type|Owner|ID" strings; both then rebuild the grid. Shared lists are cached in _resources for
 * the request, and flags force a refetch after a disconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using ZallaLio.Config.Calendaring;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Weather;
using ZallaLio.RemoteInterface;

namespace RenbeRix.Main
{
	public class frmCalendarSettings : CustomPage
	{
		/// <summary>
		/// Set after a calendar share is disconnected so that the next read of
		/// SharedResources_Calendars fetches again instead of using the cached array; the getter
		/// clears it.
		/// </summary>
		private bool updateSharedCalendars;

		private bool updateSharedTasks;

		private bool updateSharedRooms;

		protected MenuBar menuCalendarSettings;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;
		protected EvbeDex.Web.WebControls.MenuItem btnAdd;
		protected EvbeDex.Web.WebControls.MenuItem btnEdit;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected HyperTabStrip TabStrip;
		protected HyperTabItem Tab1;
		protected HyperTabItem Tab2;
		protected HyperTabItem Tab3;
		protected HyperMultiPage MP1;
		protected HyperPageView OptionsTab;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected SettingsContainer SettingsContainer1;
		protected DropDownSetting ddDefaultView;
		protected DropDownSetting ddAutoClean;
		protected CheckBoxSetting chkWeekendsWeekly;
		protected CheckBoxSetting chkWeekendsMonthly;
		protected CheckBoxSetting chkTaskStart;
		protected CheckBoxSetting chkTaskDue;
		protected CheckBoxSetting chkTaskHideComplete;
		protected CheckBoxSetting chkAddTentativeApps;
		protected TextCheckBoxSetting txtZipCode;
		protected HyperPageView SetupTab;
		protected System.Web.UI.UpdatePanel UpdatePanel5;
		protected SettingsContainer scBusinessHours;
		protected TimeSetting timeSunday;
		protected TimeSetting timeMonday;
		protected TimeSetting timeTuesday;
		protected TimeSetting timeWednesday;
		protected TimeSetting timeThursday;
		protected TimeSetting timeFriday;
		protected TimeSetting timeSaturday;
		protected HyperPageView CalendarsTab;
		protected System.Web.UI.UpdatePanel UpdatePanel4;
		protected HyperGrid HyperGrid1;
		protected LinkButton lnkRefresh;
		protected MenuContext context;

		/// <summary>
		/// Holds the shared-item arrays per item kind for the life of this page object, which
		/// ASP.NET creates anew for each request, so it never carries data between requests.
		/// </summary>
		private readonly Dictionary<SharingItem, ShareConnectorData[]> _resources = new Dictionary<SharingItem, ShareConnectorData[]>();

		private ShareConnectorData[] SharedResources_Calendars
		{
			get
			{
				// Fetches every share connector of the user and keeps only calendar ones; this
				// runs on first use or when a disconnect has set the flag.
				if (!_resources.ContainsKey(SharingItem.Calendar) || updateSharedCalendars)
				{
					_resources[SharingItem.Calendar] =
						RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Calendar).ToArray();
					updateSharedCalendars = false;
				}

				return _resources[SharingItem.Calendar];
			}
		}

		private ShareConnectorData[] SharedResources_Tasks
		{
			get
			{
				if (!_resources.ContainsKey(SharingItem.Tasks) || updateSharedTasks)
				{
					_resources[SharingItem.Tasks] =
						RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Tasks).ToArray();
					updateSharedTasks = false;
				}

				return _resources[SharingItem.Tasks];
			}
		}

		private ShareConnectorData[] SharedResources_Rooms
		{
			get
			{
				if (!_resources.ContainsKey(SharingItem.Room) || updateSharedRooms)
				{
					updateSharedRooms = false;
					// Rooms come from a separate query scoped to the user's domain rather than
					// from the share connectors.
					_resources[SharingItem.Room] = RemoteWrapper.GetRoomsAvailableToUser(Global.CurrentUser, Global.CurrentUser.Domain).ToArray();

					// Room colors are overridden by the user's own view settings where a setting's
					// UID equals the room's item ID; rooms without such a setting keep the color
					// the service returned.
					UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					foreach (ShareConnectorData share in _resources[SharingItem.Room])
					{
						CalendarTaskViewSettings setting = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID);
						if (setting != null)
							share.CalendarColor = setting.CalendarViewColor;
					}
				}

				return _resources[SharingItem.Room];
			}
		}

		/// <summary>
		/// Each access goes through UserCache again. btnSave_Click changes fields across several
		/// reads and then saves a further read, so those edits reach the service only when the
		/// cache hands back one shared instance.
		/// </summary>
		private UserMailSettingsData UserSettings
		{
			get
			{
				return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			}
		}

		/// <summary>
		/// Window size used when formatting the SpawnHyperWindow script for the edit dialog.
		/// </summary>
		public readonly int spawnWindowWidth = 525;
		public readonly int spawnWindowHeight = 325;

		protected override void OnInit(EventArgs e)
		{
			// Fills the business-hour controls during init, before postback data is applied, so on
			// postbacks the posted times are what the save handler reads.
			SetupControls();
			HyperGrid1.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(HyperGrid1_RegenerateGrid);
			btnSave.Click += btnSave_Click;
			btnDelete.Click += btnDelete_Click;
			lnkRefresh.Click += lnkRefresh_Click;
			base.OnInit(e);
		}

		private void lnkRefresh_Click(object sender, EventArgs e)
		{
			GenerateGrid();
		}

		private void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			GenerateGrid();
		}

		/// <summary>
		/// Handles rows in three ways depending on the owner part of each row ID: rows owned by the
		/// current user are removed from the view settings, rows owned by the domain are
		/// disconnected (rooms are refused), and any other owner is treated as a user share and
		/// disconnected. Mail settings are saved once after the loop, the grid is rebuilt, and an
		/// error is shown if any row was refused.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			UserMailSettingsData mailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			ShareConnectorData[] shareConnectors = UserCache.GetUsersShareConnectors(Global.CurrentUser);
			bool cancel = false;
			bool changedMailSettings = false;

			foreach (string checkedRow in HyperGrid1.CheckedRows)
			{
				string[] rowID = checkedRow.Split('|');
				// Enum.Parse throws if the first segment is not a CalendarViewTypes name; the IDs
				// come from CalendarInfo, which writes type.ToString() there.
				CalendarViewTypes type = (CalendarViewTypes)Enum.Parse(typeof(CalendarViewTypes), rowID[0]);
				string owner = rowID[1];
				string id = rowID[2];

				// Own Calendar
				if (owner == Global.CurrentUser.UserName)
				{
					// The filter skips the primary (IsDefault) calendar and non-calendar entries,
					// so checking the primary calendar or one of the user's own task lists lands
					// in the cancel branch.
					CalendarTaskViewSettings setting = mailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && !p.IsDefault && p.UID == id);
					if (setting != null)
					{
						// When the removed calendar carried the default marker, the marker moves
						// to the primary calendar so one default remains.
						if (setting.IsDefault2)
						{
							CalendarTaskViewSettings primary = mailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.IsDefault);
							if (primary != null)
								primary.IsDefault2 = true;
						}
						mailSettings.CalendarSettings.ViewSettings.Remove(setting);
						UserCache.RemoveUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, setting.IsDefault ? "" : setting.UID);
						changedMailSettings = true;
					}
					else
						cancel = true; // Cannot delete primary
				}
				else if (owner.EqualsInvariant(Global.CurrentUser.Domain)) // Domain Share
				{
					if (type == CalendarViewTypes.Calendar)
					{
						// Matches against the connector snapshot taken at the start of the
						// handler, by domain-resource flag, calendar type and item ID.
						ShareConnectorData setting = shareConnectors.FirstOrDefault(p => p.IsDomainResource && p.ShareType == SharingItem.Calendar && p.ItemID == id);
						if (setting != null)
						{
							if (setting.IsDefault2)
							{
								CalendarTaskViewSettings primary = mailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.IsDefault);
								if (primary != null)
								{
									primary.IsDefault2 = true;
									changedMailSettings = true;
								}
							}
							// The flag makes the later GenerateGrid call refetch shared calendars
							// so the disconnected one disappears from the grid.
							RemoteWrapper.DisconnectFromShare(Global.CurrentUser, setting.OwnerUsername, setting.ShareType, setting.ItemID);
							updateSharedCalendars = true;
						}
					}
					else if (type == CalendarViewTypes.Room)
						cancel = true; // Cannot delete rooms
				}
				else
				{
					// User Share
					ShareConnectorData share = shareConnectors.FirstOrDefault(p => p.OwnerUsername == owner && p.ItemID == id);
					if (share != null)
					{
						RemoteWrapper.DisconnectFromShare(Global.CurrentUser, share.OwnerUsername, share.ShareType, share.ItemID);
						if (share.ShareType == SharingItem.Calendar)
							updateSharedCalendars = true;
						if (share.ShareType == SharingItem.Tasks)
							updateSharedTasks = true;
					}
				}
			}

			// Written once after all rows, so several removals cost a single save.
			if (changedMailSettings)
				RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, mailSettings);
			GenerateGrid();

			// A refused row does not stop the other checked rows from being processed; the message
			// is set after the grid rebuild.
			if (cancel)
				ResultFailure = Strings.Main.frmCalendarSettings.DeleteErrorMessage;
		}

		/// <summary>
		/// lstTimes and lstDays are index-aligned, Sunday first. Every day is marked enabled, and
		/// an empty start or end falls back to the time parsed from 8.Hours() or 17.Hours(); only
		/// TimeOfDay is kept, so the date produced by parsing is dropped.
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			Dictionary<DayOfWeek, BusinessHourDay> dayLookup = UserSettings.CalendarSettings.ToDictionary();
			List<TimeSetting> lstTimes = new List<TimeSetting> { timeSunday, timeMonday, timeTuesday, timeWednesday, timeThursday, timeFriday, timeSaturday };
			List<DayOfWeek> lstDays = new List<DayOfWeek> { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };

			for (int i = 0; i < lstTimes.Count; i++)
			{
				TimeSetting timeSetting = lstTimes[i];
				DayOfWeek dayOfWeek = lstDays[i];
				DateTime StartTime = timeSetting.StartTime ?? DateTime.Parse(8.Hours().ToString());
				DateTime EndTime = timeSetting.EndTime ?? DateTime.Parse(17.Hours().ToString());
				dayLookup[dayOfWeek].Enabled = true;
				dayLookup[dayOfWeek].Start = StartTime.TimeOfDay;
				dayLookup[dayOfWeek].End = EndTime.TimeOfDay;
			}

			UserSettings.CalendarSettings.DefaultView = ddDefaultView.SelectedValue;
			// The dropdown values are "-2" (use domain setting), "-1" (never) or a month count of
			// 3, 6 or 12, so the parse always sees an integer string.
			UserSettings.CalendarSettings.AutoCleanMonths = int.Parse(ddAutoClean.SelectedValue);
			UserSettings.CalendarSettings.ShowWeekendsMonthly = chkWeekendsMonthly.Checked;
			UserSettings.CalendarSettings.ShowWeekendsWeekly = chkWeekendsWeekly.Checked;
			UserSettings.CalendarSettings.ShowTaskStarts = chkTaskStart.Checked;
			UserSettings.CalendarSettings.ShowTaskDues = chkTaskDue.Checked;
			UserSettings.CalendarSettings.HideCompleteTasks = chkTaskHideComplete.Checked;
			UserSettings.CalendarSettings.AddInviteAsTentative = chkAddTentativeApps.Checked;
			UserSettings.CalendarSettings.ZipCode = txtZipCode.Text;
			UserSettings.CalendarSettings.ShowWeather = txtZipCode.Checked;

			if (txtZipCode.Checked)
			{
				// The "__Weather" session entry is cleared before the weather lookup runs for the
				// newly saved zip code.
				Session["__Weather"] = null;
				WeatherManager.GetHighTempForZip(txtZipCode.Text);
			}

			RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserSettings);
			ResultSuccess = GlobalStrings.SettingsSaved;

			GenerateGrid();
		}

		/// <summary>
		/// Builds rows in a fixed order: own calendars, shared calendars, own task lists, shared
		/// task lists, then rooms; the three shared groups appear only with enterprise licensing.
		/// Settings are read fresh from RemoteWrapper each time. It also makes sure one calendar
		/// carries the default marker, saving that fix when needed.
		/// </summary>
		private void GenerateGrid()
		{
			UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			List<CalendarInfo> lstData = new List<CalendarInfo>();
			bool foundDefault = false;

			foreach (CalendarTaskViewSettings setting in settings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
			{
				// The assigned color stays in memory and is persisted only if the default repair
				// below saves these settings.
				if (setting.CalendarViewColor.IsNullOrEmpty())
					setting.CalendarViewColor = ColorFunctions.NextColor;

				if (setting.IsDefault2)
					foundDefault = true;

				// Labels add the default tag for IsDefault2 and then the primary tag for
				// IsDefault; a calendar with both flags shows its name followed by both tags.
				string friendlyName = setting.IsDefault2 ? String.Format("{0} ({1})", setting.FriendlyName, GlobalStrings.Default) : setting.FriendlyName;
				if (setting.IsDefault)
					friendlyName = String.Format("{0} ({1})", friendlyName, GlobalStrings.Primary);
			    lstData.Add(new CalendarInfo(CalendarViewTypes.Calendar, friendlyName, setting.CalendarViewColor, ShareAccess.Owner, setting.UID, Global.CurrentUser.UserName));
			}

			if (LicensingHelper.Details.HasEnterpriseFunctionality)
			{
				ShareConnectorData matchDefault = null;
				foreach (ShareConnectorData share in SharedResources_Calendars)
				{
					// A default marker on a shared calendar counts only when the user has owner
					// access; on any other share the marker is cleared, and the last such share is
					// sent to ConnectToShare with the cleared flag.
					if (share.IsDefault2 && share.Access == ShareAccess.Owner)
						foundDefault = true;
					else if (share.IsDefault2)
					{
						share.IsDefault2 = false;
						matchDefault = share;
					}

					string friendlyName = share.IsDefault2 ? String.Format("{0} ({1})", share.FriendlyName, GlobalStrings.Default) : share.FriendlyName;
					lstData.Add(new CalendarInfo(CalendarViewTypes.Calendar, friendlyName, share.CalendarColor, share.Access, share.ItemID, share.OwnerUsername));
				}

				if (matchDefault != null)
					RemoteWrapper.ConnectToShare(Global.CurrentUser, matchDefault);
			}

			foreach (CalendarTaskViewSettings setting in settings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Tasks))
				lstData.Add(new CalendarInfo(CalendarViewTypes.Task, setting.FriendlyName, setting.CalendarViewColor, ShareAccess.Owner, setting.UID, Global.CurrentUser.UserName));

			if (LicensingHelper.Details.HasEnterpriseFunctionality)
				foreach (ShareConnectorData share in SharedResources_Tasks)
					lstData.Add(new CalendarInfo(CalendarViewTypes.Task, share.FriendlyName, share.CalendarColor, share.Access, share.ItemID, share.OwnerUsername));

			if (LicensingHelper.Details.HasEnterpriseFunctionality)
				foreach (ShareConnectorData share in SharedResources_Rooms)
					lstData.Add(new CalendarInfo(CalendarViewTypes.Room, share.FriendlyName, share.CalendarColor, share.Access, share.ItemID, share.OwnerUsername));

			// With no default found anywhere, the primary calendar gets the marker, the settings
			// are saved, and its grid row is relabeled to show the default tag.
			if (!foundDefault)
			{
				CalendarTaskViewSettings primary = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.IsDefault);
				if (primary != null)
				{
					primary.IsDefault2 = true;
					RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, settings);
					// The row is found by the third segment of its "Type|Owner|ID" string, which
					// holds the view setting's UID.
					CalendarInfo info = lstData.FirstOrDefault(p => p.Type == CalendarViewTypes.Calendar && p.ID.Split('|')[2] == primary.UID);
					if (info != null)
						info.FriendlyName = String.Format("{0} ({1})", primary.FriendlyName, GlobalStrings.Default);
				}
			}

			// The first column builds the double-click URL from EditUrl under Main/, and the
			// checkbox column carries the row ID that btnDelete_Click splits. Swatch is left
			// unencoded because it is markup whose color is encoded in CalendarInfo.
			HyperGrid1.Columns.Clear();
			HyperGrid1.Columns = new List<HGDataColumn>
			{
					new HGUrlColumn("EditUrl", WebPath.VirtualAppPath + "Main/{0}"),
					new HGCheckBoxColumn("ID"),
					new HGDataColumn("FriendlyName", GlobalStrings.DisplayName) { HtmlEncode = true },
					new HGDataColumn("TypeStr", GlobalStrings.Type) { HtmlEncode = true },
					new HGDataColumn("Owner", GlobalStrings.Owner) { HtmlEncode = true },
					new HGDataColumn("ShareString", GlobalStrings.Access) { HtmlEncode = true },
					new HGDataColumn("Swatch", GlobalStrings.Color) { HtmlEncode = false }
			};

			HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
			HyperGrid1.DoubleClickCallback = "DoubleClick";
			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
			HyperGrid1.DataSource = lstData;
			HyperGrid1.DataBind();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// The context menu and tab callback are set on every request, while option controls
			// are filled only on the first request so posted values survive postbacks.
			Title = GlobalStrings.CalendarSettings;
			context.CreateContext(HyperGrid1, btnEdit, btnDelete);
			TabStrip.Options.TabChanged = "TabChanged";

			if (!IsPostBack)
			{
				GenerateGrid();

				string.Format("SpawnHyperWindow('{0}Main/frmCalendarEdit.aspx', {1}, {2}, UpdateGrid);",
					WebPath.VirtualAppPath, spawnWindowWidth, spawnWindowHeight);

				//CalendarSettings
				ddDefaultView.Items.Clear();
				ddDefaultView.Items.Add(new ListItem(GlobalStrings.Daily, "daily"));
				ddDefaultView.Items.Add(new ListItem(GlobalStrings.Weekly, "weekly"));
				ddDefaultView.Items.Add(new ListItem(GlobalStrings.Monthly, "monthly"));
				ddDefaultView.Items.Add(new ListItem(GlobalStrings.AllEvents, "all"));
				ddDefaultView.SelectedValue = UserSettings.CalendarSettings.DefaultView;

				ddAutoClean.Items.Clear();
				// Negative values are markers rather than month counts: -2 defers to the domain
				// setting and -1 turns auto-clean off.
				ddAutoClean.Items.Add(new ListItem(GlobalStrings.UseDomainSetting, "-2"));
				ddAutoClean.Items.Add(new ListItem(GlobalStrings.Never, "-1"));
				ddAutoClean.Items.Add(new ListItem("3", "3"));
				ddAutoClean.Items.Add(new ListItem("6", "6"));
				ddAutoClean.Items.Add(new ListItem("12", "12"));
				ddAutoClean.SelectedValue = UserSettings.CalendarSettings.AutoCleanMonths.ToString();

				chkWeekendsMonthly.Checked = UserSettings.CalendarSettings.ShowWeekendsMonthly;
				chkWeekendsWeekly.Checked = UserSettings.CalendarSettings.ShowWeekendsWeekly;
				chkTaskHideComplete.Checked = UserSettings.CalendarSettings.HideCompleteTasks;
				chkAddTentativeApps.Checked = UserSettings.CalendarSettings.AddInviteAsTentative;
				chkTaskStart.Checked = UserSettings.CalendarSettings.ShowTaskStarts;
				chkTaskDue.Checked = UserSettings.CalendarSettings.ShowTaskDues;

				txtZipCode.Text = UserSettings.CalendarSettings.ZipCode;
				txtZipCode.Checked = UserSettings.CalendarSettings.ShowWeather;
			}
		}

		/// <summary>
		/// Labels each business-hour control with the culture's day name; DateTimeFormat.DayNames
		/// starts at Sunday like lstDays, so index i matches. Times are loaded only on the first
		/// request, as today's date plus the stored TimeSpan, so a stored start of 9:30 shows as
		/// today at 9:30. The dictionary indexer throws if a day is missing from the settings.
		/// </summary>
		private void SetupControls()
		{
			Dictionary<DayOfWeek, BusinessHourDay> dayLookup = UserSettings.CalendarSettings.ToDictionary();
			List<TimeSetting> lstTimes = new List<TimeSetting> { timeSunday, timeMonday, timeTuesday, timeWednesday, timeThursday, timeFriday, timeSaturday };
			List<DayOfWeek> lstDays = new List<DayOfWeek> { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };
			string[] dayNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
			for (int i = 0; i < lstTimes.Count; i++)
			{
				TimeSetting timeSetting = lstTimes[i];
				DayOfWeek dayOfWeek = lstDays[i];
				BusinessHourDay bhSettings = dayLookup[dayOfWeek];
				timeSetting.LabelText = dayNames[i];

				if (!IsPostBack)
				{
					timeSetting.StartTime = DateTime.Now.Date.Add(bhSettings.Start);
					timeSetting.EndTime = DateTime.Now.Date.Add(bhSettings.End);
				}
			}
		}

		/// <summary>
		/// One grid row; the grid binds to its properties by name, including the computed EditUrl,
		/// Swatch, TypeStr and ShareString.
		/// </summary>
		[Serializable]
		private class CalendarInfo
		{
			public CalendarInfo(CalendarViewTypes type, string name, string color, ShareAccess access, string id, string owner)
			{
				Type = type;
				FriendlyName = name;
				// Joins type, owner and item ID with '|', for example "Task|u1|42";
				// btnDelete_Click and GenerateGrid split this string by position.
				ID = String.Format("{0}|{1}|{2}", type.ToString(), owner, id);
				Color = color;
				Access = access;
				// Left null for the current user's own items so the owner column stays empty for
				// them.
				Owner = owner != Global.CurrentUser.UserName ? owner : null;
			}

			public string Owner { get; set; }

			public ShareAccess Access { get; set; }

			public CalendarViewTypes Type { get; set; }

			public string FriendlyName { get; set; }

			public string ID { get; private set; }

			public string Color { get; set; }

			/// <summary>
			/// Combined with the grid's URL column pattern, this opens frmCalendarEdit.aspx under
			/// Main/ with the full row ID.
			/// </summary>
			public string EditUrl { get { return string.Format("frmCalendarEdit.aspx?id={0}", ID); } }

			/// <summary>
			/// The color is HTML-encoded here because the Swatch column is bound with encoding
			/// turned off.
			/// </summary>
			public string Swatch { get { return string.Format("<span class='swatch' style='background-color: {0}; height: 16px; width: 16px;'></span>", System.Web.HttpUtility.HtmlEncode(Color)); } }

			public string TypeStr
			{
				get
				{
					switch (Type)
					{
						case CalendarViewTypes.Calendar:
							return GlobalStrings.Calendar;
						case CalendarViewTypes.Task:
							return GlobalStrings.Task;
						case CalendarViewTypes.Room:
							return GlobalStrings.Room;
						default:
							return String.Empty;
					}
				}
			}

			public string ShareString
			{
				get
				{
					// Owner access is shown with the full-sharing text; unknown values give an
					// empty string.
					switch (Access)
					{
						case ShareAccess.None:
							return GlobalStrings.Sharing_None;
						case ShareAccess.Availability:
							return GlobalStrings.Sharing_Availability;
						case ShareAccess.Read:
							return GlobalStrings.Sharing_Read;
						case ShareAccess.Owner:
							return GlobalStrings.Sharing_Full;
						default:
							return String.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Member names are written into row IDs and parsed back with Enum.Parse, so renaming one
		/// changes the IDs the delete handler expects.
		/// </summary>
		public enum CalendarViewTypes
		{
			Calendar,
			Task,
			Room
		}
	}
}
