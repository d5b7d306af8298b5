using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using EvbeDex.Common;
using ComponentArt.Web.UI;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Web;
using ZallaLio.Config.Calendaring;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;

namespace RenbeRix.Skins._controls
{
	/// <summary>
	/// Web Forms user control that renders the current user's event and task reminders as an HTML
	/// table, sorted by alert time and grouped by day, with a pop-up menu to dismiss or snooze
	/// them.
	/// </summary>
	public class Reminders :UserControl
	{
		protected RenbeRix.UserControls.SkinTextImageButton DismissAllButton;
		protected System.Web.UI.WebControls.TextBox EvtUID;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected ComponentArt.Web.UI.Menu PM;

		#region Page Load Events
		/// <summary>
		/// FillControl runs before the menu is built, so when there are no reminders PM is hidden
		/// but still gets its items.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{			
			// Fill the control
			FillControl();

            foreach (string strKey in ViewState.Keys)
            {
                object currentObject = ViewState[strKey];
            }

			// Setup the popup menu contexts
			MENU_Functions.SetupMenuContext(PM);

			MenuItem mi, miSnooze;
			
			// Dismiss Link
			mi = MENU_Functions.AddMenuItemWithBreak(PM, null, "Main.Calendar.frmReminder_Dismiss", "");
			// Item IDs must match the lower-cased cases in PopupMenu_ItemSelected; "DismissAll"
			// reaches the switch as "dismissall".
			mi.ID = "dismiss";
			mi.TextWrap = false;

			// Snooze links
			miSnooze = MENU_Functions.AddMenuItemWithBreak(PM, null, "Main.Calendar.frmReminder_Snooze", "");
            miSnooze.Look.RightIconUrl = Global.SelectedSkinVPath + "/Images/Menu/arrow.gif";
			miSnooze.ID = "defaultsnooze";
			miSnooze.TextWrap = false;

            string cEvents_HourFormatString = GlobalString("@HourFormatString");
            string cEvents_HoursFormatString = GlobalString("@HoursFormatString");
            GlobalString("@MinuteFormatString");
            string cEvents_MinutesFormatString = GlobalString("@MinutesFormatString");

            // Each snooze ID maps to a fixed number of minutes in PopupMenu_ItemSelected, e.g.
            // "2hours" is 120 and "12hours" is 720.
            mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_MinutesFormatString, 15), ""); mi.ID = "15min"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_MinutesFormatString, 30), ""); mi.ID = "30min"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HourFormatString, 1), ""); mi.ID = "1hour"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 2), ""); mi.ID = "2hours"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 3), ""); mi.ID = "3hours"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 4), ""); mi.ID = "4hours"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 5), ""); mi.ID = "5hours"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 6), ""); mi.ID = "6hours"; mi.TextWrap = false;
			mi = MENU_Functions.AddMenuItemWithBreakNoResource(PM, miSnooze, string.Format(cEvents_HoursFormatString, 12), ""); mi.ID = "12hours"; mi.TextWrap = false;

			// Dismiss All link
			MENU_Functions.AddMenuBreak(PM, null, true);
			mi = MENU_Functions.AddMenuItemWithBreak(PM, null, "Main.Calendar.frmReminder_DismissAll", "");
			mi.ID = "DismissAll";
			mi.TextWrap = false;
		}
		#endregion

		#region Local Strings
		protected string PageString(string ID)
		{
			return ResourceManager.GetGlobalResourceString("Skins._controls.Reminders_" + ID);
		}

		protected string GlobalString(string ID)
		{
			return ResourceManager.GetGlobalResourceString(ID);
		}
		#endregion
		
		#region Fill Control Functions
		/// <summary>
		/// Fills the control with the event and task reminders for the current user.
		/// </summary>
		private void FillControl()
		{
			StringBuilder sb = new StringBuilder();

			// Opens the outer group table; the closing tags are appended only when at least one
			// reminder row was written.
			sb.AppendFormat(@"
			<table cellpadding=0 cellspacing=0 class=lbgroup>
				<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr align=right>&nbsp;</th></tr>
				<tr><td class=lbgrouphilite colspan=3>
					<table class=lbitemhilite cellpadding=2 cellspacing=0 width=100%>
					<tr>
						<td class=""lbitemhilite"" width=""6%""></td>
						<td class=""lbitemhilite"" width=""75%""></td>
						<td class=""lbitemhilite""></td>
					</tr>
					", PageString("Reminders"));

			// Update the reminders (will return true if there are any reminders)
			if (!UpdateReminders(sb))
			{
				// With no reminders, or when loading fails, the whole box and its menu are hidden
				// instead of showing an empty group.
				Literal1.Text = "";
				PM.Visible = false;
				return;
			}

			// Write the closing tags
			sb.AppendFormat(@"
						</table>
					</td></tr>
				</table>", new object[0]);

			Literal1.Text = sb.ToString();
		}

		/// <summary>
		/// Updates the scheduled events and tasks reminders
		/// 
		/// NOTE: This is a little bit of a hack, but there is no (to my knowledge) way to extended a DateTime value to
		/// contian information such as event type or UID.  Therefore for later lookups, we prefix the UIDs with 'T' for 
		/// tasks or 'E' for events.
		/// </summary>
		/// <returns>True if there are reminders, false otherwise</returns>
		private bool UpdateReminders(StringBuilder sb)
		{
			bool toReturn = false;
			CalendarData ad;
			SortedList sl;
			DateTime currentUserTime;
			string s, d;
			string strContextMenu;
			TimeSpan tsRemaining;

			// Any exception is swallowed and treated as "no reminders", which hides the control.
			try
			{
				// Load the calendar events
				ad = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");

				// Invalid user variables
				if (ad == null)
					return false;

				// Get all the active calendar reminders
				if (ad.LastReminderCheck.AddMinutes(5) < DateTime.Now)
				{
					// Parse the calendar events
					if (!ad.Parsed)
						ad.ParseAllEvents();

					// Load the calendar reminders
					if (ad.LastReminderCheck != DateTime.MinValue && ad != null)
					{
						// Make sure the events are parsed
						if (!ad.Parsed)
						{
							ad.ParseAllEvents();
						}

						ArrayList events = ad.ParsedEvents;

						foreach (VCalendar c in events)
						{
							foreach (Event ev in c.EventList)
							{
								DateTime now = DateTime.UtcNow;
								// The scan window runs from the last check to now in UTC, so each
								// alert is picked up once. The user's time-zone bias is passed in
								// for events, whereas task alert times get the bias added
								// afterwards.
								DateTime alertTime = ev.GetAlertsInRange(ad.LastReminderCheck.ToUniversalTime(), now, c, UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
								if (alertTime != DateTime.MinValue)
								{
									// Add this event to the active reminders
									ad.ActiveReminders[ev.UID] = alertTime;
								}
							}
						}

						// Clear out the reminders that don't exist anymore
						string[] keys = new string[ad.ActiveReminders.Keys.Count];
						// The keys are copied first because removing entries while enumerating
						// ActiveReminders.Keys would throw.
						ad.ActiveReminders.Keys.CopyTo(keys, 0);

						foreach (string key in keys)
						{
							bool found = false;
							foreach (VCalendar c in events)
							{
								foreach (Event ev in c.EventList)
								{
									if (key == ev.UID)
									{
										found = true;
										break;
									}
								}
							}

							if (!found)
								ad.ActiveReminders.Remove(key);
						}
					}

					// Update the reminder entry
					ad.LastReminderCheck = DateTime.Now;
					// The new timestamp and the pruned reminders are saved together, so the next
					// request within 5 minutes skips the scan.
					RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", ad);
				}

				// Parse the events' reminders
				sl = new SortedList();

				// Tasks are added first, and both tasks and events share one DateTime key space. A
				// reminder whose time equals an earlier entry is moved one tick later, so both are
				// shown.
				UpdateRemindersTasks(ref sl);

				foreach (CalendarEventData t in ad.Events)
				{
                    if (ad.ActiveReminders[t.UID] != null)
                    {
                        // Only the first event of the stored iCalendar data is shown for each UID.
                        AddReminder(sl, (DateTime)ad.ActiveReminders[t.UID], VCalendar.Parse(t.Data).EventList[0]);
                    }
				}

				// Determine how much time remains until the event happens
				currentUserTime = DateTime.MinValue.Date;
				// The user's local "now": UTC plus the user's bias, which is the same frame as the
				// stored reminder times.
				DateTime serverTime = DateTime.UtcNow.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
				foreach (DateTime cur in sl.Keys)
				{
					strContextMenu = "";

					// Anything already past is shown as overdue.
					if (cur < serverTime)
					{
						strContextMenu = "<b>" + PageString("Overdue") + "</b>";
					}
					else
					{
						tsRemaining = cur.Subtract(serverTime);
						// Only the largest whole unit is shown, e.g. 1 day 5 hours shows "1 day"
						// and 90 minutes shows "1 hour". Less than one minute left also counts as
						// overdue.
						if (tsRemaining.TotalDays >= 1)
							strContextMenu = tsRemaining.Days + " " + ((tsRemaining.Days == 1) ? PageString("day") : PageString("days"));
						else if (tsRemaining.TotalHours >= 1)
							strContextMenu = tsRemaining.Hours + " " + ((tsRemaining.Hours == 1) ? PageString("hour") : PageString("hours"));
						else if (tsRemaining.TotalMinutes >= 1)
							strContextMenu = tsRemaining.Minutes + " " + ((tsRemaining.Minutes == 1) ? PageString("minute") : PageString("minutes"));
						else
							strContextMenu = "<b>" + PageString("Overdue") + "</b>";
					}

					// Build the UID of the event or task, prefixed with a letter for its type
					s = ""; d = "";
					if (sl[cur].GetType() == typeof(Event))
					{
						Event ev = (Event)sl[cur];
						// The 'E'/'T' prefix is the only record of the item type;
						// PopupMenu_ItemSelected reads c[0] to choose the task or the calendar
						// store.
						s = "E" + ev.UID;
						d = ev.Summary;
					}
					else
					{
						Todo t = (Todo)sl[cur];
						s = "T" + t.UID;
						d = t.Summary;
					}

					// The summary is HTML-encoded because it is inserted between tags as markup.
					d = HttpUtility.HtmlEncode(d);

					// Now assign the popup menu
					strContextMenu = "<a tabindex=\"-1\" href=\"#\" onClick='" + "SetHiddenField(\"" + JsStringEncode(s) + "\"); " + "h_reminders1_PM.ShowContextMenu(event.clientX, event.clientY); " + "event.returnValue=false; event.cancelBubble=true; return false;' >" + strContextMenu + "<img border=\"0\" src=\"" + Global.SelectedSkinVPath + "Images/Misc/contextmenu.gif\"></a>";				
					toReturn = true;

					// If the reminder has no time of day, then just display the day
					if (cur.TimeOfDay.TotalSeconds < 1)
					{	
						currentUserTime = cur.Date;

						sb.AppendFormat(@"
						<tr>
							<td class=""lbitemhilite"" colspan=""2"" nowrap><b>{0:M/dd}:</b></td>
							<td class=""calrightdaytext"" align=""right"" nowrap>{4}</td>
						</tr>
						<tr>
							<td>&nbsp;</td>
							<td class=""calrightdaytext"" colspan=""2""><a tabindex=""-1"" href=""{2}"">{1}</a></td>
						</tr>
						", cur, d, WebPath.VirtualAppPath + "Main/Calendar/frmReminder.aspx?view=" + HttpUtility.UrlEncode(s), Global.SelectedSkinVPath + "images/tree/tasks.gif", strContextMenu);
					}
					else if (cur.Date != currentUserTime)
					{
						// If this is a new day, then show the day header followed by the remaining time
						currentUserTime = cur.Date;

						sb.AppendFormat(@"
						<tr>
							<td class=""lbitemhilite"" colspan=""2"" nowrap><b>{0:M/dd} {0:t}:</b></td>
							<td class=""calrightdaytext"" align=""right"" nowrap>{4}</td>
						</tr>
						<tr>
							<td>&nbsp;</td>
							<td class=""calrightdaytext"" colspan=""2""><a tabindex=""-1"" href=""{2}"">{1}</a></td>
						</tr>
						", cur, d, WebPath.VirtualAppPath + "Main/Calendar/frmReminder.aspx?view=" + HttpUtility.UrlEncode(s), Global.SelectedSkinVPath + "images/tree/tasks.gif", strContextMenu);
					}
					else
					{
						// This is the same date, just different hours so don't show the date, just the time (this assumes that 
						// the scheduled times are not IN this date group, but are same Year, Month, and Day)
						sb.AppendFormat(@"
						<tr>
							<td class=""lbitemhilite"" colspan=""2"" nowrap><b>{0:t}:</b></td>
							<td class=""calrightdaytext"" align=""right"" nowrap>{4}</td>
						</tr>
						<tr>
							<td>&nbsp;</td>
							<td class=""calrightdaytext"" colspan=""2""><a tabindex=""-1"" href=""{2}"">{1}</a></td>
						</tr>
						", cur, d, WebPath.VirtualAppPath + "Main/Calendar/frmReminder.aspx?view=" + HttpUtility.UrlEncode(s), Global.SelectedSkinVPath + "images/tree/tasks.gif", strContextMenu);
					}
				}

				return toReturn;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Updates the tasks reminders
		/// </summary>
		/// <param name="sl">The list the task reminders are added to</param>
		private void UpdateRemindersTasks(ref SortedList sl)
		{
			// Same scan-and-prune cycle as for events, on the task store, using its own
			// LastReminderCheck.
			TaskData ad = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			if (ad == null)
				return;

			// Get all the active task reminders
			if (ad.LastReminderCheck.AddMinutes(5) < DateTime.Now)
			{
				if (ad.LastReminderCheck != DateTime.MinValue && ad != null)
				{
					ArrayList events = ad.ParsedEvents;

					foreach (VCalendar c in events)
					{
						foreach (Todo ev in c.TodoList)
						{
							DateTime now = DateTime.UtcNow;
							DateTime alertTime = ev.GetAlertsInRange(ad.LastReminderCheck.ToUniversalTime(), now, c);
							if (alertTime != DateTime.MinValue)
							{
								// Add this task to the active reminders
								ad.ActiveReminders[ev.UID] = alertTime.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
							}
						}
					}

					// Clear out the reminders that don't exist anymore
					string[] keys = new string[ad.ActiveReminders.Keys.Count];
					// Copied for the same reason as in UpdateReminders: to remove entries safely
					// while iterating.
					ad.ActiveReminders.Keys.CopyTo(keys, 0);

					foreach (string key in keys)
					{
						bool found = false;
						foreach (VCalendar c in events)
						{
							foreach (Todo ev in c.TodoList)
							{
								if (key == ev.UID)
								{
									found = true;
									break;
								}
							}
						}
												
						if (!found)
							ad.ActiveReminders.Remove(key);
					}
				}

				// Update the reminder entry
				ad.LastReminderCheck = DateTime.Now;
				RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", ad);
			}

			// Parse the tasks' reminders
			foreach (TaskEventData t in ad.Events)
			{
                if (ad.ActiveReminders[t.UID] != null)
				{
					// Only the first to-do in each task's iCalendar data is used.
					AddReminder(sl, (DateTime)ad.ActiveReminders[t.UID], VCalendar.Parse(t.Data).TodoList[0]);
				}
			}			
		}
		#endregion

		/// <summary>
		/// Adds a reminder to the list, moving its key one tick later while the time is taken.
		/// </summary>
		private static void AddReminder(SortedList sl, DateTime key, object item)
		{
			while (sl.ContainsKey(key))
				key = key.AddTicks(1);
			sl.Add(key, item);
		}

		/// <summary>
		/// Escapes a value for use inside a quoted JavaScript string within an HTML attribute.
		/// </summary>
		private static string JsStringEncode(string value)
		{
			if (value == null)
				return "";
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				// Only ASCII letters and digits pass through; char.IsLetterOrDigit alone would
				// also let non-ASCII letters through.
				if ((ch < 128 && char.IsLetterOrDigit(ch)) || ch == '-' || ch == '_' || ch == '.' || ch == '@')
					sb.Append(ch);
				else
					sb.AppendFormat("\\u{0:x4}", (int)ch);
			}
			return sb.ToString();
		}

		#region Preinitialize and initialize
		/// <summary>
		/// OnInit
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			
			// Initialize the designer
			InitializeComponent();

			// Call base OnInit
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// Wire in the popup menu
			PM.ItemSelected += new ComponentArt.Web.UI.Menu.ItemSelectedEventHandler(PopupMenu_ItemSelected);

			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion
		
		#region Events
		/// <summary>
		/// Clears calendar event reminders only; task reminders are cleared through the menu's
		/// "dismissall" item.
		/// </summary>
		private void DismissAllButton_Click(object sender, System.EventArgs e)
		{
			// Dismiss all calendar events/tasks
			CalendarData ad = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			ad.ActiveReminders.Clear();
			RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", ad);
			Literal1.Text = "";
		}
		#endregion

		#region Time Functions
		private DateTime UserNow
		{
			get { return HelperClasses.UserInformation.GetUsersLocalTime(); }
		}
		#endregion
		
		#region Popup Menu
		/// <summary>
		/// EvtUID holds the prefixed UID set by the client-side SetHiddenField call before the menu
		/// opened.
		/// </summary>
		private void PopupMenu_ItemSelected(object sender, ComponentArt.Web.UI.MenuItemEventArgs e)
		{
			// Get the value
			string c = EvtUID.Text;

			// No value to test
			DateTime rSnooze = DateTime.MinValue;
			// An empty value means no reminder was chosen, so nothing is changed or refreshed.
			if (c.Length < 1)
				return;

			// Now, depending on the value perform the action
			if (c[0] == 'T')
			{
				// Update the task
				TaskData ad = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				c = c.Substring(1);

				// If the reminder is already gone, the method returns before FillControl, leaving
				// the rendered list as it was.
				if (ad.ActiveReminders[c] != null)
				{
					rSnooze = (DateTime)ad.ActiveReminders[c];
				}
				else
				{
					return;
				}

				switch (e.Item.ID.ToLower())
				{
					case "dismiss":
						ad.ActiveReminders.Remove(c);
						break;
					// "Dismiss all" clears both stores. This task store is saved after the switch;
					// the calendar store is saved here.
					case "dismissall":
						ad.ActiveReminders.Clear();

						CalendarData adDA = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
						adDA.ActiveReminders.Clear();
						RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", adDA);
						break;

					case "defaultsnooze":
						// Snooze times are stored as user-local time, e.g. snoozing for 15 minutes
						// at 10:00 makes the reminder show at 10:15. This matches serverTime in
						// UpdateReminders.
						ad.ActiveReminders[c] = UserNow.AddMinutes(30); break;
					case "15min": ad.ActiveReminders[c] = UserNow.AddMinutes(15); break;
					case "30min": ad.ActiveReminders[c] = UserNow.AddMinutes(30); break;
					case "1hour": ad.ActiveReminders[c] = UserNow.AddMinutes(60); break;
					case "2hours": ad.ActiveReminders[c] = UserNow.AddMinutes(120); break;
					case "3hours": ad.ActiveReminders[c] = UserNow.AddMinutes(180); break;
					case "4hours": ad.ActiveReminders[c] = UserNow.AddMinutes(240); break;
					case "5hours": ad.ActiveReminders[c] = UserNow.AddMinutes(300); break;
					case "6hours": ad.ActiveReminders[c] = UserNow.AddMinutes(360); break;
					case "12hours": ad.ActiveReminders[c] = UserNow.AddMinutes(720); break;
				}
								
				RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", ad);
			}
			else if (c[0] == 'E')
			{
				// Update the event
				CalendarData ad = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				c = c.Substring(1);

				if (ad.ActiveReminders[c] != null)
				{
					rSnooze = (DateTime)ad.ActiveReminders[c];
				}
				else
				{
					return;
				}

				switch (e.Item.ID.ToLower())
				{
					case "dismiss":
						ad.ActiveReminders.Remove(c);
						break;
					case "dismissall":
						ad.ActiveReminders.Clear();

						TaskData adFA = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
						adFA.ActiveReminders.Clear();
						RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", adFA);
						break;

					case "defaultsnooze":
						ad.ActiveReminders[c] = UserNow.AddMinutes(30); break;
					case "15min": ad.ActiveReminders[c] = UserNow.AddMinutes(15); break;
					case "30min": ad.ActiveReminders[c] = UserNow.AddMinutes(30); break;
					case "1hour": ad.ActiveReminders[c] = UserNow.AddMinutes(60); break;
					case "2hours": ad.ActiveReminders[c] = UserNow.AddMinutes(120); break;
					case "3hours": ad.ActiveReminders[c] = UserNow.AddMinutes(180); break;
					case "4hours": ad.ActiveReminders[c] = UserNow.AddMinutes(240); break;
					case "5hours": ad.ActiveReminders[c] = UserNow.AddMinutes(300); break;
					case "6hours": ad.ActiveReminders[c] = UserNow.AddMinutes(360); break;
					case "12hours": ad.ActiveReminders[c] = UserNow.AddMinutes(720); break;
				}

				// Update the reminder entry
				RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", ad);
			}

			// Re-fill the control
			FillControl();
		}
		#endregion
	}
}
