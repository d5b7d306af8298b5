/*
 * Web Forms page that creates or edits one event hook: its group, event category and type, name,
 * enabled flag, an optional time-of-day window, per-event conditions built as dynamic controls,
 * and, once saved, a grid of its actions. Every request starts with SetFlagsFromQuery, which works
 * out the user, domain or system level, edit mode and the hook being edited. First loads fill the
 * dropdowns and then run either the new or the edit setup. SetupEvent rebuilds the condition rows
 * and action grid. Save reads the posted form by control name, writes the hook through
 * RemoteWrapper and stores its guid in ViewState so later postbacks stay in edit mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Main.Alerts
{
	public class frmAlert : CustomPage
	{
		/// <summary>
		/// Protected fields are bound by ASP.NET to the controls with the same ID in the .aspx
		/// markup.
		/// </summary>
		protected MenuBar menuEvents;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;
		protected EvbeDex.Web.WebControls.MenuItem btnAdd;
		protected EvbeDex.Web.WebControls.MenuItem btnEdit;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected EvbeDex.Web.WebControls.MenuItem btnCancel;
		protected MenuContext contextMenuEvent;
		protected HyperTabStrip TabStrip;
		protected HyperTabItem Tab1;
		protected HyperTabItem Tab2;
		protected HyperMultiPage MP1;
		protected HyperPageView OptionsTab;
		protected UpdatePanel UpdatePanel1;
		protected SettingsContainer SettingsContainer1;
		protected TextSetting txtHookName;
		protected DropDownSetting ddEventGroup;
		protected DropDownSetting ddEventCategory;
		protected DropDownSetting ddEventType;
		protected SettingsContainer OptionsTable;
		protected SettingsContainer ConditionsTable;
		protected DropDownCheckBoxSetting conditiontype_timeofday;
		protected TimeSetting timeOfDay;
		protected SettingsContainer SettingsContainer2;
		protected CheckBoxSetting chkHookEnabled;
		protected HyperPageView ActionsTab;
		protected HyperContextMenu HyperContextMenu1;
		protected UpdatePanel UpdatePanel2;
		protected HyperGrid HyperGrid1;
		protected LinkButton lnkRefresh;

		protected override void OnInit(EventArgs e)
		{
			TabStrip.Options.TabChanged = "TabChanged";

			ddEventCategory.SelectedIndexChanged += ddEventCategory_SelectedIndexChanged;
			ddEventType.SelectedIndexChanged += ddEventType_SelectedIndexChanged;

			// Changing the category or type posts back at once, so the handlers below can reload
			// the type list and rebuild the condition rows for the new choice.
			ddEventCategory.AutoPostBack = true;
			ddEventType.AutoPostBack = true;

			lnkRefresh.Click += lnkRefresh_Click;
			btnSave.Click += btnSave_Click;
			btnAdd.Click += btnAdd_Click;
			btnDelete.Click += btnDelete_Click;

			// The naming-container prefix is txtHookName's UniqueID cut before its own ID. For
			// example, "ctl00$Main$txtHookName" gives "ctl00$Main$", and the ClientID
			// "ctl00_Main_txtHookName" gives "ctl00_Main_". Save and the Build methods read
			// Request.Form as prefix plus control ID, so the dynamic condition controls must
			// render under the same container as txtHookName.
			prefix = txtHookName.UniqueID.Substring(0, txtHookName.UniqueID.IndexOf(txtHookName.ID));
			prefixClient = txtHookName.ClientID.Substring(0, txtHookName.ClientID.IndexOf(txtHookName.ID));

			base.OnInit(e);
		}

		/// <summary>
		/// Saving reruns SetupEvent, which rebuilds the condition rows and, in edit mode, the
		/// action grid from the hook fetched at the start of this request.
		/// </summary>
		private void lnkRefresh_Click(object sender, EventArgs e)
		{
			Save();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Runs after the base PreRender. On a first load reached with a fromAction parameter,
			// the actions tab (index 1) is shown instead of the options tab.
			if (!IsPostBack && !string.IsNullOrEmpty(Request.QueryString["fromAction"]))
				TabStrip.SelectedIndex = 1;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Events;

			contextMenuEvent.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

			// Must run on every request before anything else: the level flags, editMode, editHook
			// and queryStringText are plain fields that do not survive between requests.
			SetFlagsFromQuery();

			if (IsPostBack)
				return;

			// Inside a popup, Cancel closes the window by script; otherwise it returns to the list
			// page with the same level, group and category parameters.
			if (Request.QueryString["popup"].HasValue())
				btnCancel.ClientSideCommand = "ClosePopup()";
			else
				btnCancel.NavigateUrl = "frmAlerts.aspx" + queryStringText;

			SetupCommon();

			if (!editMode)
				SetupNewAlert();
			else
			{
				// In edit mode Save takes the event from the stored hook, not from these
				// dropdowns, so they are locked.
				ddEventType.ReadOnly = true;
				ddEventCategory.ReadOnly = true;
				SetupEdit();
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			// Iterates one clone and removes from a second one, so the list being enumerated is
			// never changed. Actions whose Guid is among the grid's checked rows are dropped. Save
			// then stores the shortened list, because it reads editHook's actions after
			// SetActions.
			List<EventAction> newActions = editHook.GetActionsClone();
			foreach (EventAction a in editHook.GetActionsClone())
				if (HyperGrid1.CheckedRows.Any(guid => a.Guid == guid))
					newActions.Remove(a);

			editHook.SetActions(newActions);

			Save();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// Saving first gives a new hook its guid in editGuid. The action editor then opens in
			// a popup with UpdateGrid as its callback. With VirtualAppPath "/app/" the format
			// gives "/app/Main/Alerts/frmAlertAction.aspx?level=user&eventGuid=<guid>".
			if (Save())
			{
				string newURL = "frmAlertAction.aspx" + queryStringText + "&eventGuid=" + editGuid;
				string js = string.Format("SpawnHyperWindow('{1}{0}', 650, 500, UpdateGrid);", newURL, WebPath.VirtualAppPath + "Main/Alerts/");
				ScriptManager.RegisterStartupScript(this, GetType(), "openpopup", js, true);
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// Closes the popup after asking the opener to refresh its grid, or redirects back to
			// the list page.
			if (Save())
			{
				if (Request.QueryString["popup"].HasValue())
					ScriptManager.RegisterStartupScript(Page,GetType(),"CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); ClosePopup();",true);
				else
					Response.Redirect("frmAlerts.aspx" + queryStringText);
			}
		}

		/// <summary>
		/// Returns false if validation fails or the event cannot be found, and true once the hook
		/// is stored. SetupEvent runs first so the condition rows for the selected type exist
		/// before validation.
		/// </summary>
		private bool Save()
		{
			SetupEvent();

			if (!ValidateSettings())
				return false;

			string eventType;
			// In edit mode the event type comes from the stored hook, not from the locked
			// dropdown.
			if (editMode)
				eventType = editEvent.Guid;
			else
				eventType = ddEventType.SelectedValue;

			var mailEvent = GetEventByGuid(eventType);

			if (mailEvent == null)
			{
				ResultFailure = GlobalStrings.FailedToSaveSettings;
				return false;
			}

			// New hooks start with no actions; edits keep the ones already stored.
			List<EventAction> existingActions = new List<EventAction>();

			if (editMode)
				existingActions = editHook.GetActionsClone();

			List<EventCondition> newConditions = new List<EventCondition>();

			if (conditiontype_timeofday.Checked)
			{
				// A missing start or end defaults to the user's current local time. The two times
				// are swapped if needed so start is not after end, then each is moved to GMT by
				// subtracting the user's bias at that date. For example, 17:00 and 09:00 become
				// 09:00 to 17:00, and a bias of 2 hours stores 07:00 and 15:00 as tick strings.
				DateTime start = timeOfDay.StartTime.HasValue ? timeOfDay.StartTime.Value : UserInformation.GetUsersLocalTime();
				DateTime end = timeOfDay.EndTime.HasValue ? timeOfDay.EndTime.Value : UserInformation.GetUsersLocalTime();
				if (start.TimeOfDay > end.TimeOfDay)
				{
					DateTime temp = end;
					end = start;
					start = temp;
				}
				var tspStart = start.TimeOfDay;
				var tspEnd = end.TimeOfDay;

				var startGmt = tspStart.Subtract(UserInformation.GetUserTimeZoneBias(start));
				var endGmt = tspEnd.Subtract(UserInformation.GetUserTimeZoneBias(end));

				// The key "eventoccured" is the one SetConditions looks up to restore this window
				// when the hook is edited.
				var newCondition = ConditionFactory.Create("EventConditionTime", "@EventCondition_TimeOfDay", "eventoccured", startGmt.Ticks.ToString(),
														endGmt.Ticks.ToString(), conditiontype_timeofday.SelectedValue);
				newConditions.Add(newCondition);
			}

			foreach (EventCondition c in mailEvent.Conditions)
			{
				if (c.Ignore)
					continue;

				EventCondition newC = null;

				// if we can't use this condition, then create it with the default value from prefill
				if (c.Hidden || !HasRequirements(c.Requirements))
				{
					string value = EventHelper.GetPrefillValue(c.PrefillKey, mailEvent, domainLevel, systemLevel, null) as string;
					newC = ConditionFactory.Create(c.GetType().Name, c.DescriptionResourceId, c.Key, value ?? "", "", "Equals");
					newC.AffectsReset = c.AffectsReset;
					newConditions.Add(newC);
				}
				else if (Request.Form[prefix + "enabled_" + c.Key] == "on")
				{
					try
					{
						string condition = Request.Form[prefix + "condition_" + c.Key];
						string condition2 = Request.Form[prefix + "condition2_" + c.Key];
						string type = Request.Form[prefix + "conditiontype_" + c.Key];
						newC = ConditionFactory.Create(c.GetType().Name, c.DescriptionResourceId, c.Key, condition, condition2, type);
						newC.AffectsReset = c.AffectsReset;
						newConditions.Add(newC);
					}
					catch { }
				}
			}

			// An edit removes the old hook and adds a new one under the same guid, so the hook
			// keeps its identity.
			if (editMode)
				RemoteWrapper.RemoveEventHook(Global.CurrentUser, editGuid);

			EventHook hook = new EventHook();
			hook.SetActions(existingActions);
			hook.SetConditions(newConditions);
			hook.EventGuid = mailEvent.EventId;
			hook.EventGroup = ddEventGroup.SelectedValue;
			// The "n" format is 32 hex digits with no hyphens.
			hook.Guid = (!editMode) ? Guid.NewGuid().ToString("n") : editGuid;
			editGuid = hook.Guid;
			hook.Name = txtHookName.Text;
			hook.Enabled = chkHookEnabled.Checked;

			// Ownership follows the level: system hooks have an empty group and owner, domain
			// hooks use the domain for both, and user hooks use the domain as group and the email
			// address as owner.
			if (systemLevel)
			{
				hook.GroupID = "";
				hook.Owner = "";
			}
			else if (domainLevel)
			{
				hook.GroupID = Global.CurrentUser.Domain;
				hook.Owner = Global.CurrentUser.Domain;
			}
			else
			{
				hook.GroupID = Global.CurrentUser.Domain;
				hook.Owner = Global.CurrentUser.EmailAddress;
			}

			hook.RepeatFrequency = hook.RepeatFrequency;

			hook.Repeating = false; // No Repeat is default.

			RemoteWrapper.AddEventHook(Global.CurrentUser, hook);

			// Only system and domain hooks are logged. Edits are logged at Low level and additions
			// at Production level.
			if (systemLevel)
			{
				if (editMode)
					AdministrativeLog.Instance.Log(String.Format("System event '{0}' edited by '{1}'", hook.Name, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Low);
				else
					AdministrativeLog.Instance.Log(String.Format("System event '{0}' added by '{1}'", hook.Name, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Production);
			}

			if (domainLevel)
			{
				if (editMode)
					AdministrativeLog.Instance.Log(String.Format("Domain event '{0}' edited on domain '{1}' by '{2}'", hook.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Low);
				else
					AdministrativeLog.Instance.Log(String.Format("Domain event '{0}' added on domain '{1}' by '{2}'", hook.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Production);
			}

			// SetFlagsFromQuery prefers this ViewState value over the query string, so a second
			// save on the same page replaces the hook instead of adding a duplicate.
			ViewState["editGuid"] = editGuid = hook.Guid;
			editMode = true;

			return true;
		}

		private void ddEventType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With this flag set, the Build methods ignore stale posted values and apply prefill
			// defaults for the newly chosen event.
			eventTypeChanged = true;
			SetupEvent();
		}

		private void ddEventCategory_SelectedIndexChanged(object sender, EventArgs e)
		{
			eventTypeChanged = true;

			// After the type list is reloaded nothing is explicitly selected, so SetupEvent gets
			// the first type in the sorted list.
			PopulateEventsFromCategory();
			SetupEvent();
		}

		/// <summary>
		/// These fields are recomputed by SetFlagsFromQuery on every request; only editGuid also
		/// persists through ViewState.
		/// </summary>
		private bool domainLevel, systemLevel;
		private bool editMode;
		private bool eventTypeChanged;
		private EventHook editHook;
		private Event editEvent;
		private string editGuid = "";

		private void SetFlagsFromQuery()
		{
			prefix = txtHookName.UniqueID.Substring(0, txtHookName.UniqueID.IndexOf(txtHookName.ID));
			prefixClient = txtHookName.ClientID.Substring(0, txtHookName.ClientID.IndexOf(txtHookName.ID));

			// On a first load prefill defaults apply, just as after a type change.
			if (!IsPostBack)
				eventTypeChanged = true;
			// A level needs both the query parameter and the privilege: "domain" only for domain
			// admins, and "system" only when CurrentAdmin is set. Otherwise the page works at user
			// level.
			domainLevel = (Request.QueryString["level"] == "domain") && (Global.CurrentUser.SecurityFlags.IsDomainAdmin);
			systemLevel = (Request.QueryString["level"] == "system") && Global.CurrentAdmin != null;
			editGuid = (string)ViewState["editGuid"] ?? Request.QueryString["edit"];
			editMode = !string.IsNullOrEmpty(editGuid);
			if (editMode)
			{
				editHook = GetEventHookByGuid(editGuid);
				// The hook's EventGuid holds the event's number (Save sets it from EventId), and
				// it is used to index the full event list.
				editEvent = GetEventByEventNum(editHook.EventGuid);
			}

			string cat = Request.QueryString["bycat"];
			string fromgroup = Request.QueryString["bygroup"];
			// The string always begins with "?", so callers append "&" parameters. For example,
			// level domain with bygroup "A B" gives "?level=domain&bygroup=A%20B".
			if (systemLevel)
				queryStringText = "?level=system";
			else if (domainLevel)
				queryStringText = "?level=domain";
			else
				queryStringText = "?level=user";
			if (!string.IsNullOrEmpty(fromgroup))
				queryStringText += "&bygroup=" + Uri.EscapeDataString(fromgroup);
			if (!string.IsNullOrEmpty(cat))
				queryStringText += "&bycat=" + Uri.EscapeDataString(cat);
		}

		private void PopulateEventsFromCategory()
		{
			string category = ddEventCategory.SelectedValue;
			List<Event> events = GetEventsByCategory(category);

			ddEventType.Items.Clear();
			// Only events whose requirements are met are listed. The SortedList is keyed by the
			// localized name, so items appear in name order, and two events with the same name
			// leave only the later one. Each item's value is the event Guid.
			var items = new SortedList<string, Event>(); // this sorts them for us
			foreach (Event e in events)
				if (HasRequirements(e.Requirements))
					items[GlobalString(e.NameResourceId)] = e;

			foreach (string key in items.Keys)
				ddEventType.Items.Add(new ListItem(key, items[key].Guid));
		}

		private void SetupEdit()
		{
			// Hooks in the static default group cannot be edited; the user is sent back to the
			// list with cannotedit=true. queryStringText always contains "?", so the "&" form is
			// used.
			if (editHook.EventGroup.EqualsInvariant("@DefaultEventGroupStatic"))
			{
				string url = "frmAlerts.aspx" + queryStringText;
				url += url.Contains("?") ? "&cannotedit=true" : "?cannotedit=true";
				Response.Redirect(url);
				return;
			}
			try
			{
				// A DropDownList throws when set to a value it does not contain. The catch leaves
				// the default selection in that case.
				ddEventGroup.SelectedValue = editHook.EventGroup;
			}
			catch { }
			try
			{
				ddEventCategory.SelectedValue = editEvent.CategoryResourceId;
			}
			catch { }

			// The type list must be filled for the event's category before its type can be
			// selected.
			PopulateEventsFromCategory();
			ddEventType.SelectedValue = editEvent.Guid;
			SetupEvent();

			txtHookName.Text = editHook.Name;
			chkHookEnabled.Checked = editHook.Enabled;
		}

		private void SetupEvent()
		{
			// Nothing is built when no type is available (for example, an empty category) or when
			// the selected event cannot be found.
			string eventGuid = ddEventType.SelectedValue;
			if (string.IsNullOrEmpty(eventGuid))
				return;

			Event mailEvent = GetEventByGuid(eventGuid);
			if (mailEvent == null)
				return;

			SetConditions(mailEvent);
			SetActions(mailEvent);
		}

		private void SetupNewAlert()
		{
			try
			{
				// Preselects the group passed from the list page; a value not in the list is
				// ignored.
				if (!string.IsNullOrEmpty(Request.QueryString["bygroup"]))
					ddEventGroup.SelectedValue = Request.QueryString["bygroup"];
			}
			catch { }

			// New hooks are enabled by default.
			chkHookEnabled.Checked = true;
			PopulateEventsFromCategory();
			SetupEvent();
		}

		private void SetupCommon()
		{
			List<string> eventGroups = GetEventGroups();
			List<string> categories = GetEventCategories();

			ddEventGroup.Items.Clear();
			ddEventCategory.Items.Clear();

			foreach (string s in eventGroups)
			{
				string group = s;
				// Group names starting with "@" are resource keys and are shown localized; the
				// item value keeps the raw name.
				if (group.StartsWith("@"))
					group = GlobalString(group);
				ddEventGroup.Items.Add(new ListItem(group, s));
			}

			// If no groups exist, the default group is offered so one can always be selected.
			if (ddEventGroup.Items.Count == 0)
				ddEventGroup.Items.Add(new ListItem(GlobalStrings.DefaultEventGroup, "@DefaultEventGroup"));

			foreach (string cat in categories)
				ddEventCategory.Items.Add(new ListItem(GlobalString(cat), cat));
		}

		private string queryStringText = "";

		private void SetActions(Event e)
		{
			// Actions exist only for a saved hook, so the grid is built only in edit mode.
			if (!editMode)
				return;

			DataTable actionTable = new DataTable();
			actionTable.Columns.Add("Guid");
			actionTable.Columns.Add("Type");
			actionTable.Columns.Add("Text");
			HyperGrid1.Columns.Clear();

			HyperGrid1.Columns.Add(new HGCheckBoxColumn("Guid"));
			HyperGrid1.Columns.Add(new HGDataColumn("Type", GlobalStrings.Type));
			HyperGrid1.AddColumn(new HGDataColumn("Text", GlobalStrings.Inputs)).DashOnEmpty = true;
			// On double-click the editor URL receives the row's Guid in place of {0}.
			HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("Guid", WebPath.VirtualAppPath + "Main/Alerts/frmAlertAction.aspx" + queryStringText + "&eventGuid=" + editGuid + "&actionGuid={0}"));
			HyperGrid1.DoubleClickCallback = "DoubleClick";
			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

			foreach (EventAction action in editHook.GetActionsClone())
			{
				DataRow row = actionTable.NewRow();
				row["Guid"] = action.Guid;
				row["Type"] = GlobalString(action.ResourceID);

				var inputs = new System.Text.StringBuilder();
				bool first = true;
				// store readable form of values for later user.
				foreach (ActionInput input in action.Inputs)
				{
					// Hidden inputs are skipped, and alert profile guids are shown as the profile
					// they name. Each value is cut to 15 characters, so a 20-character value shows
					// its first 15 followed by "...". The whole summary is cut at 80 characters.
					if (input.Hidden)
						continue;
					string val = input.Value;

					if (input.Key == "alertprofileguid")
						val = EventHelper.GetAlertProfile(input.Value, domainLevel, systemLevel);

					if (val.Length > 15)
						val = val.Substring(0, 15) + "...";

					inputs.Append((first ? "" : ", ") + GlobalString(input.DescriptionResourceId) + "=" + val);
					first = false;
				}

				row["Text"] = inputs.Length > 80 ? inputs.ToString(0, 80) + "..." : inputs.ToString();

				actionTable.Rows.Add(row);
			}

			HyperGrid1.DataSource = actionTable;
			HyperGrid1.DataBind();

			// Shows the number of actions on the actions tab.
			Tab2.Count = actionTable.Rows.Count;
		}

		private string prefix = "";
		private string prefixClient = "";
		private bool IsConditionChecked(EventCondition c, EventHook hook)
		{
			// A posted value wins. When none is posted (first load, or an unchecked box), the
			// checkbox is checked only if the hook already has this condition.
			if (Request.Form[prefix + "enabled_" + c.Key] != null)
				return Request.Form[prefix + "enabled_" + c.Key] == "on";
			if (hook != null && hook.ConditionsByKey.ContainsKey(c.Key))
				return true;
			return false;
		}

		private TableRow CreateTextRow(string labelText, string valueText)
		{
			return new TableRow
			{
				Cells =
				{
					new TableCell { Text = labelText},
					new TableCell { Text = valueText}
				}
			};

		}

		private CheckBox BuildCheckBox(string ID, string Text, bool chked)
		{
			return new CheckBox { Text = Text, Checked = chked, ID = ID };
		}

		private DropDownList BuildConditionsDropDown(EventCondition c)
		{
			DropDownList conditions = new DropDownList();
			foreach (var t in c.GetConditions())
				conditions.Items.Add(new ListItem(GlobalString("~EventCondition_" + t), t));
			if (Request.Form[prefix + "conditiontype_" + c.Key] != null)
				conditions.SelectedValue = Request.Form[prefix + "conditiontype_" + c.Key];
			else if (editHook != null && editHook.ConditionsByKey.ContainsKey(c.Key))
				conditions.SelectedValue = editHook.ConditionsByKey[c.Key].GetCondition();

			conditions.ID = "conditiontype_" + c.Key;
			// The script gets the dropdown's client ID and the raw id of the span holding the
			// second value, so it can show or hide that span.
			conditions.Attributes["onchange"] = "CheckCondition('" + prefixClient + "conditiontype_" + c.Key + "', 'condition2Parent_" + c.Key + "');";
			return conditions;
		}

		private TextBox BuildTextBox(string ID, string prefillkey, string existing, ConditionInputType type, Event e)
		{
			TextBox text = new TextBox();
			text.ID = ID;
			string val = Request.Form[prefix + ID];
			// Priority: the posted value unless the type just changed, then the stored value on a
			// first load, then the prefill value after a type change, else empty. A first load of
			// a new alert therefore gets the prefill value.
			if (!eventTypeChanged && !string.IsNullOrEmpty(val))
				text.Text = val;
			else if (!IsPostBack && !string.IsNullOrEmpty(existing))
				text.Text = existing;
			else if (eventTypeChanged && !string.IsNullOrEmpty(prefillkey))
				text.Text = EventHelper.GetPrefillValue(prefillkey, e, domainLevel, systemLevel, null) as string;
			else
				text.Text = "";

			if (type == ConditionInputType.TextBox)
				text.Columns = 80;
			if (type == ConditionInputType.MultiLineText)
			{
				text.TextMode = TextBoxMode.MultiLine;
				text.Columns = 80;
				text.Rows = 4;
			}
			return text;
		}

		private DropDownList BuildDropDownList(string ID, string prefillKey, string existing, Event e)
		{
			DropDownList ddl = new DropDownList();
			if (!string.IsNullOrEmpty(prefillKey))
			{
				// Options come from the prefill dictionary, with each key as the text and its
				// value as the item value. The selection follows the same priority as
				// BuildTextBox, without the prefill step.
				var prefillDict = EventHelper.GetPrefillValue(prefillKey, e, domainLevel, systemLevel, null) as Dictionary<string, string>;
				foreach (string key in prefillDict.Keys)
					ddl.Items.Add(new ListItem(key, prefillDict[key]));
			}

			if (!eventTypeChanged && !string.IsNullOrEmpty(Request.Form[prefix + ID]))
				ddl.SelectedValue = Request.Form[prefix + ID];
			else if (!IsPostBack && !string.IsNullOrEmpty(existing))
				ddl.SelectedValue = existing;

			ddl.ID = ID;

			return ddl;
		}

		private string GetExistingTextValue(EventHook hook, string key)
		{
			try
			{
				// Returns "" when there is no hook, the hook lacks this condition, or reading it
				// throws.
				if (hook != null && hook.ConditionsByKey.ContainsKey(key))
					return hook.ConditionsByKey[key].GetValue1().ToString();
			}
			catch { }
			return "";
		}

		private string GetExistingTextValue2(EventHook hook, string key)
		{
			try
			{
				if (hook != null && hook.ConditionsByKey.ContainsKey(key))
					return hook.ConditionsByKey[key].GetValue2().ToString();
			}
			catch { }
			return "";
		}

		private void BuildConditionControls(Control parent, EventCondition c, Event e)
		{
			string textValue = GetExistingTextValue(editHook, c.Key);
			string textValue2 = GetExistingTextValue2(editHook, c.Key);
			ConditionInputType cType = c.InputType;
			switch (cType)
			{
				case ConditionInputType.DropDownList:
					parent.Controls.Add(new LiteralControl("<div class=\"casing\">"));
					parent.Controls.Add(BuildDropDownList("condition_" + c.Key, c.PrefillKey, textValue, e));
					parent.Controls.Add(new LiteralControl("</div>"));
					// The second dropdown starts visible only when the stored comparison is
					// "between", compared case-insensitively. For text inputs the span always
					// starts hidden until the script shows it. The control IDs match the form keys
					// Save reads.
					if (editHook != null && editHook.ConditionsByKey.ContainsKey(c.Key) && editHook.ConditionsByKey[c.Key].GetCondition().ToLower() == "between")
						parent.Controls.Add(new LiteralControl(" <span style= \"display: inline; \" id=\"condition2Parent_" + c.Key + "\"> " + GlobalStrings.and + " "));
					else
						parent.Controls.Add(new LiteralControl(" <span style= \"display: none; \" id=\"condition2Parent_" + c.Key + "\"> " + GlobalStrings.and + " "));
					parent.Controls.Add(BuildDropDownList("condition2_" + c.Key, c.PrefillKey, textValue2, e));
					parent.Controls.Add(new LiteralControl("</span>"));
					break;
				default:
					parent.Controls.Add(BuildTextBox("condition_" + c.Key, c.PrefillKey, textValue, c.InputType, e));
					parent.Controls.Add(new LiteralControl("<span style=\"display: none;\" id=\"condition2Parent_" + c.Key + "\"> " + GlobalStrings.and + " "));
					parent.Controls.Add(BuildTextBox("condition2_" + c.Key, c.PrefillKey, textValue2, c.InputType, e));
					parent.Controls.Add(new LiteralControl("</span>"));
					break;
			}
		}

		private TableRow CreateConditionRow(EventCondition c, Event e)
		{
			bool chk = IsConditionChecked(c, editHook);

			// The row's IDs ("enabled_", "conditiontype_", "condition_", "condition2_" plus the
			// key) are the names Save reads back from Request.Form.
			CheckBox cb = BuildCheckBox("enabled_" + c.Key, GlobalString(c.DescriptionResourceId), chk);

			TableRow row = new TableRow();
			TableCell cell1 = new TableCell();
			cell1.Controls.Add(cb);
			row.Cells.Add(cell1);
			TableCell cell2 = new TableCell();
			cell2.Controls.Add(new LiteralControl("<div class=\"casing\">"));
			cell2.Controls.Add(BuildConditionsDropDown(c));
			cell2.Controls.Add(new LiteralControl("</div>"));
			BuildConditionControls(cell2, c, e);
			row.Cells.Add(cell2);

			return row;
		}

		private void SetConditions(Event e)
		{
			// The time-of-day controls are set only on a first load. A stored window is turned
			// back from GMT ticks by adding the user's bias at the current time and placed on
			// today's UTC date. Without one, the window defaults to 09:00 to 17:00 local time.
			if (!IsPostBack)
			{
				conditiontype_timeofday.Items.Clear();
				conditiontype_timeofday.Items.Add(new ListItem(GlobalString("~EventCondition_Between"), "Between"));
				conditiontype_timeofday.Items.Add(new ListItem(GlobalString("~EventCondition_Outside"), "Outside"));
				if (editEvent != null && editHook.ConditionsByKey.ContainsKey("eventoccured"))
				{
					EventCondition c = editHook.ConditionsByKey["eventoccured"];
					var startTicks = TimeSpan.FromTicks((Int64)c.GetValue1());
					var endTicks = TimeSpan.FromTicks((Int64)c.GetValue2());

					startTicks = startTicks.Add(UserInformation.GetUserTimeZoneBias(DateTime.Now));
					endTicks = endTicks.Add(UserInformation.GetUserTimeZoneBias(DateTime.Now));
					var sDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, startTicks.Hours, startTicks.Minutes, startTicks.Seconds);
					var eDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, endTicks.Hours, endTicks.Minutes, endTicks.Seconds);
					timeOfDay.StartTime = sDate;
					timeOfDay.EndTime = eDate;
					conditiontype_timeofday.SelectedValue = c.GetCondition();
					conditiontype_timeofday.Checked = true;
				}
				else
				{
					var dend = UserInformation.GetUsersLocalTime();
					timeOfDay.StartTime = dend.Subtract(dend.TimeOfDay).AddHours(9);
					timeOfDay.EndTime = dend.Subtract(dend.TimeOfDay).AddHours(17);
				}
			}

			foreach (EventCondition c in e.Conditions)
			{
				// Conditions this level cannot use appear read-only in the options table with
				// their prefill value. Hidden ones are excluded from the editable rows below.
				if (c.Ignore)
					continue;
				if (!HasRequirements(c.Requirements))
				{
					string prefillValue = EventHelper.GetPrefillValue(c.PrefillKey, e, domainLevel, systemLevel, null) as string;
					OptionsTable.Rows.Add(CreateTextRow(GlobalString(c.DescriptionResourceId), prefillValue));
				}
			}

			foreach (EventCondition c in e.Conditions)
			{
				if (c.Ignore)
					continue;
				if (c.Hidden)
					continue;
				if (!HasRequirements(c.Requirements))
					continue;
				ConditionsTable.Rows.Add(CreateConditionRow(c, e));
			}
		}

		private EventHook GetEventHookByGuid(string guid)
		{
			return RemoteWrapper.GetEventHookByGuid(Global.CurrentUser, guid);
		}

		private Event GetEventByEventNum(int num)
		{
			// num is used directly as the index into the full event list.
			return RemoteWrapper.GetEventList(Global.CurrentUser)[num];
		}

		private List<string> GetEventGroups()
		{
			// The group list comes from the source matching the current level.
			if (systemLevel)
				return RemoteWrapper.GetSystemEventGroups(Global.CurrentUser);
			if (domainLevel)
				return RemoteWrapper.GetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.Domain);
			return RemoteWrapper.GetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress);
		}

		private List<string> GetEventCategories()
		{
			// The last three flags mark the level: system, domain, or user when neither is set.
			return RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, systemLevel, domainLevel, !systemLevel && !domainLevel);
		}

		private bool HasRequirements(EventRequirements reqs)
		{
			// A flag test on each requirement. DomainLevel needs domain or system level,
			// OnlyDomainLevel is refused at system level, SystemLevel needs system level, and
			// EnterpriseOnly needs enterprise functionality. For example, DomainLevel plus
			// EnterpriseOnly at domain level without enterprise returns false.
			if ((reqs & EventRequirements.DomainLevel) > 0 && !domainLevel && !systemLevel)
				return false;
			if ((reqs & EventRequirements.OnlyDomainLevel) > 0 && systemLevel)
				return false;
			if ((reqs & EventRequirements.SystemLevel) > 0 && !systemLevel)
				return false;
			if ((reqs & EventRequirements.EnterpriseOnly) > 0 && !CustomMailPage.HasEnterpriseFunctionality)
				return false;
			return true;
		}

		private List<Event> GetEventsByCategory(string cat)
		{
			return RemoteWrapper.GetEventsByCategory(Global.CurrentUser, Global.CurrentUser.Domain, cat);
		}

		private Event GetEventByGuid(string guid)
		{
			return RemoteWrapper.GetEventByGuid(Global.CurrentUser, guid);
		}
	}
}
