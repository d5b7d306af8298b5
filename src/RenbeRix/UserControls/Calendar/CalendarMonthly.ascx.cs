/*
 * Renders a month grid of calendar events, tasks and room bookings for the current user as
 * server-side HTML table rows. At PreRender, BuildList labels the seven header cells starting from
 * the culture's first weekday. It then adds week rows, beginning with the week that contains the
 * focused date, until a row would start in the following month. For each day cell,
 * GetEventAndTaskList pulls source data through GetCalendarEvents, which caches it per control
 * instance in calEventsDict, and filters it to that day; WriteDayCell then turns the sorted
 * occurrences into markup. BuildEventOccurrence overrides the base builder to set the display
 * text, including busy masking for shared items.
 */
using System;
using System.Data;
using System.Web;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config;
using System.Linq;
using RenbeRix.Main;
using System.Globalization;
using System.Collections.Generic;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Calendar;
using ZallaLio.Config.Sharing;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses.Users;
using SmartAssembly.Attributes;

namespace RenbeRix.UserControls.Calendar
{
	public class CalendarMonthly : BaseCalendarControl
	{
		/// <summary>
		/// BuildList fills the seven header cells below and appends one row per week to tblMonthly.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTable tblMonthlyHeader;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader1;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader2;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader3;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader4;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader5;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader6;
		protected System.Web.UI.HtmlControls.HtmlTableCell cellMonthHeader7;
		protected System.Web.UI.HtmlControls.HtmlTable tblMonthly;
		protected EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;

		/// <summary>
		/// BuildList appends "?day=" with the invariant short date, so clicking a day opens a new
		/// entry for that date.
		/// </summary>
		public string NewApptUrl
		{
			get
			{
				return string.Format("{0}Main/Calendar/frmEvent.aspx", WebPath.VirtualAppPath);
			}

		}

		protected void Page_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// PreRender runs after postback event handlers in the page lifecycle, so the grid reflects
		/// whatever settings those handlers leave.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			this.BuildList();
		}

		private void BuildList()
		{
			// Order matters: the first cell gets the culture's first weekday and each later cell
			// the following day.
			var headerCells = new List<System.Web.UI.HtmlControls.HtmlTableCell> { cellMonthHeader1, cellMonthHeader2, cellMonthHeader3, cellMonthHeader4, cellMonthHeader5, cellMonthHeader6, cellMonthHeader7 };

			var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			// The focused date is converted from UTC to the user's local date first; its month
			// decides which cells are marked "othermonth" and where the grid ends.
			DateTime StartOfCal = UserInformation.ConvertUtcToLocal(CalendarSettings.FocusedDateUTC).Date;
			DateTime iterationDate = StartOfCal;

			// Steps back to the culture's first weekday on or before the focused date, at most six
			// days; e.g. with Sunday first and a Friday focus it moves back five days.
			while (iterationDate.DayOfWeek != firstDayOfWeek)
				iterationDate = iterationDate.AddDays(-1);

			foreach (var headerCell in headerCells)
			{
				// Weekend columns are hidden unless the monthly weekend option is on; the day
				// cells apply the same test, so rows stay aligned with the headers.
				bool isWeekend = (iterationDate.Date.DayOfWeek == DayOfWeek.Saturday || iterationDate.Date.DayOfWeek == DayOfWeek.Sunday);
				headerCell.Visible = !isWeekend || BusinessHours.ShowWeekendsMonthly;
				if (IsBusinessDay(iterationDate))
					headerCell.Attributes["class"] += " CalendarBusinessDay";
				headerCell.Controls.Add(new System.Web.UI.LiteralControl(iterationDate.ToString("dddd")));
				iterationDate = iterationDate.AddDays(1);
			}

			// The header loop advanced a full week, so this restores the grid's start date.
			iterationDate = iterationDate.AddDays(-7);
			var realtoday = UserInformation.ConvertUtcToLocal(DateTime.UtcNow).Date;

			// AddMonths wraps the year, so a December focus yields January. Rows are added while a
			// row's first day is not in that month, and the check runs only between rows; e.g. a 1
			// March 2024 focus with Sunday first starts at 25 February and stops when a row would
			// begin on 7 April, giving six rows that end on 6 April.
			var calMonth = StartOfCal.AddMonths(1).Month;
			var month = -1;
			while (iterationDate.Month != calMonth)
			{
				System.Web.UI.HtmlControls.HtmlTableRow tr = new System.Web.UI.HtmlControls.HtmlTableRow();
				tblMonthly.Controls.Add(tr);
				for (int y = 0; y < 7; y++)
				{
					// Occurrences are gathered per cell, so every source is filtered once per day;
					// GetCalendarEvents keeps the raw data, so sources are not refetched for each
					// cell.
					var instances = GetEventAndTaskList(iterationDate);

					System.Web.UI.HtmlControls.HtmlTableCell td = new System.Web.UI.HtmlControls.HtmlTableCell();
					tr.Controls.Add(td);
					bool isWeekend = (iterationDate.Date.DayOfWeek == DayOfWeek.Saturday || iterationDate.Date.DayOfWeek == DayOfWeek.Sunday);
					td.Visible = !isWeekend || BusinessHours.ShowWeekendsMonthly;
					td.Attributes["class"] = (iterationDate.Month != StartOfCal.Month ? "othermonth" : "");
					// calday carries the date in invariant format, e.g. "03/01/2024", whatever the
					// user's culture.
					td.Attributes["calday"] = iterationDate.Date.ToString("d", CultureInfo.InvariantCulture);
					if (iterationDate.Date == realtoday)
						td.Attributes["class"] += " currentday";

					td.Attributes["class"] += " rtclickable";

					td.Controls.Add(new System.Web.UI.LiteralControl("<div class='item-wrapper'>"));
					var calDayNum = iterationDate.ToString("%d");
					if (iterationDate.Month != month)
						calDayNum = iterationDate.ToString("MMM d");

					// The whole onclick script is sanitized for the attribute; the link text is a
					// formatted date.
					var onclick = string.Format("OpenNewMessage('{0}?day={1}', 800, 600);", NewApptUrl, iterationDate.ToString("d", CultureInfo.InvariantCulture));
					td.Controls.Add(new System.Web.UI.LiteralControl(string.Format("<a href='#' class='date' onclick='{0}'>{1}</a>", XSSHelper.SanitizeForAttribute(onclick), calDayNum)));
					WriteDayCell(td, instances);					
					td.Controls.Add(new System.Web.UI.LiteralControl("</div>"));
					iterationDate = iterationDate.AddDays(1);
				}
			}
		}

		/// <summary>
		/// The cache lives as long as this control instance. Keys combine the source type with
		/// owner, domain and calendar id, so different sources never share a list.
		/// </summary>
		private Dictionary<string, List<VCalendar>> calEventsDict = new Dictionary<string, List<VCalendar>>();
		/// <summary>
		/// Each known type loads on the first request for its key and returns the stored list
		/// afterwards. Unknown types get a new empty list that is not cached.
		/// </summary>
		private List<VCalendar> GetCalendarEvents(string type, string userName, string domainName, string calId)
		{
			List<VCalendar> calEvents;
			string dictKey;
			switch (type)
			{
				case "domaincalendar":
					dictKey = string.Format("domaincalendar|{0}", calId);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calId).ParsedEvents.Cast<VCalendar>().ToList();
					break;
				case "domainresource":
					dictKey = string.Format("domainresource|{0}", calId);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, calId).ParsedEvents.Cast<VCalendar>().ToList();
					break;
				case "sharedcalendar":
					// One entry per owner, domain and shared calendar ("Calendar_" is the owner's default).
					dictKey = string.Format("sharedcalendar|{0}|{1}|{2}", userName, domainName, calId);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = UserCache.GetUsersCalendar(Global.CurrentUser, domainName, userName, calId == "Calendar_" ? "" : calId).ParsedEvents.Cast<VCalendar>().ToList();
					break;
				case "sharedtasks":
					// Task keys leave out the calendar id, since task lists are loaded with an
					// empty id.
					dictKey = string.Format("sharedtasks|{0}|{1}", userName, domainName);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = UserCache.GetUsersTasks(Global.CurrentUser, domainName, userName, "").ParsedEvents.Cast<VCalendar>().ToList();
					break;
				case "usercalendar":
					dictKey = string.Format("usercalendar|{0}|{1}|{2}", userName, domainName, calId);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = UserCache.GetUsersCalendar(Global.CurrentUser, domainName, userName, calId).ParsedEvents.Cast<VCalendar>().ToList();
					break;
				case "usertasks":
					dictKey = string.Format("usertasks|{0}|{1}", userName, domainName);
					if (!calEventsDict.TryGetValue(dictKey, out calEvents))
						calEventsDict[dictKey] = calEvents = UserCache.GetUsersTasks(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "").ParsedEvents.Cast<VCalendar>().ToList();
					break;
				default:
					return new List<VCalendar>();
			}
			return calEvents;
		}

		/// <summary>
		/// Collects the visible occurrences for one local date from own and shared calendars, own
		/// and shared task lists, and room calendars. A source is included only when its key, of
		/// the form "kind|owner|id", maps to true in the matching CalendarSettings dictionary;
		/// shared and room sources also need enterprise licensing and access above None.
		/// </summary>
		private List<EventOccurrenceAndType> GetEventAndTaskList(DateTime iterationDate)
		{
			// The three lists are merged at the end with Union. EventOccurrenceAndType defines no
			// equality, so Union compares by reference and keeps every entry. OrderBy then sorts
			// by start time and keeps rooms, then tasks, then calendar items in that order when
			// starts are equal.
			List<EventOccurrenceAndType> calendarOccurrences = new List<EventOccurrenceAndType>();
			List<EventOccurrenceAndType> taskOccurrences = new List<EventOccurrenceAndType>();
			List<EventOccurrenceAndType> roomOccurrences = new List<EventOccurrenceAndType>();

			List<VCalendar> calEvents = null;
			string key;

			// The mail settings supply the per-calendar view colours and mark which calendar is
			// the default.
			var settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			foreach (var setting in settings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
			{
				key = string.Format("cal|{0}|{1}", Global.CurrentUser.UserName, setting.UID);
				if (CalendarSettings.Calendars.ContainsKey(key) && CalendarSettings.Calendars[key])
				{
					// The default calendar is fetched and filtered with an empty id, other
					// calendars with their UID.
					var sxo = string.Empty;
					if (!setting.IsDefault)
						sxo = setting.UID;

					calEvents = GetCalendarEvents("usercalendar", Global.CurrentUser.UserName, Global.CurrentUser.Domain, sxo);

					calendarOccurrences.AddRange(GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, calEvents, Global.CurrentUser.UserName, null, settings, sxo).Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Calendar, Color = setting.CalendarViewColor }).ToList());
				}
			}

			if (LicensingHelper.Details.HasEnterpriseFunctionality)
			{
				foreach (var share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Calendar))
				{
					// When the user has a view setting for the shared item, its colour overrides
					// the share's own colour.
					var setting = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID);
					key = string.Format("cal|{0}|{1}", share.OwnerUsername, share.ItemID);
					if (CalendarSettings.Calendars.ContainsKey(key) && CalendarSettings.Calendars[key] && share.Access > ShareAccess.None)
					{
						var type = share.IsDomainResource ? "domaincalendar" : "sharedcalendar";
						calEvents = GetCalendarEvents(type, share.OwnerUsername, Global.CurrentUser.Domain, share.ItemID);

						calendarOccurrences.AddRange(GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, calEvents, share.OwnerUsername, share, null, share.ItemID).Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Calendar, Color = setting != null ? setting.CalendarViewColor : share.CalendarColor }).ToList());
					}
				}
			}

			foreach (var setting in settings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Tasks))
			{
				key = string.Format("task|{0}|{1}", Global.CurrentUser.UserName, setting.UID);
				if (CalendarSettings.Tasks.ContainsKey(key) && CalendarSettings.Tasks[key])
				{
					calEvents = GetCalendarEvents("usertasks", Global.CurrentUser.UserName, Global.CurrentUser.Domain, "");

					taskOccurrences = GetTasksForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, calEvents, Global.CurrentUser.UserName, setting.CalendarViewColor)
						.Where(eo => BusinessHours.ShowTaskStarts || BusinessHours.ShowTaskDues)
						.Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Task, Color = setting.CalendarViewColor }).ToList();
				}
			}

			if (LicensingHelper.Details.HasEnterpriseFunctionality)
			{
				foreach (var share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Tasks))
				{
					var setting = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID);
					key = string.Format("task|{0}|{1}", share.OwnerUsername, share.ItemID);
					if (CalendarSettings.Tasks.ContainsKey(key) && CalendarSettings.Tasks[key] && share.Access > ShareAccess.None)
					{
						calEvents = GetCalendarEvents("sharedtasks", share.OwnerUsername, Global.CurrentUser.Domain, "");

						taskOccurrences.AddRange(GetTasksForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, calEvents, share.OwnerUsername, share.CalendarColor)
							.Where(eo => BusinessHours.ShowTaskStarts || BusinessHours.ShowTaskDues)
							.Select(eo => new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Task, Color = setting != null ? setting.CalendarViewColor : share.CalendarColor }).ToList());
					}
				}
			}

			//Rooms
			if (LicensingHelper.Details.HasEnterpriseFunctionality)
			{
				var shares = RemoteWrapper.GetRoomsAvailableToUser(Global.CurrentUser, Global.CurrentUser.Domain);
				for (int i = 0; i < shares.Length; i++)
				{
					var share = shares[i];
					key = string.Format("room|{0}|{1}", share.OwnerUsername, share.ItemID);
					if (CalendarSettings.Rooms.ContainsKey(key) && CalendarSettings.Rooms[key] && share.Access != ShareAccess.None)
					{
						// The room colour falls back in order: the stored room colour, then the
						// user's view setting for the room, then the next generated colour.
						var roomCalColor = frmCalendar.GetRoomCalendarColor(key);
						if (roomCalColor == null)
						{
							var setting = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == share.ItemID);
							if (setting != null)
								roomCalColor = setting.CalendarViewColor;
							else
								roomCalColor = ColorFunctions.NextColor;
						}
						calEvents = GetCalendarEvents("domainresource", "", "", share.ItemID);

						var eos = GetOccurrencesForDay(iterationDate, CalendarSettings.SearchString, CalendarSettings.Category, calEvents, share.OwnerUsername, share, null, share.ItemID);
						foreach (var eo in eos)
						{
							// For rooms below Read access, the hover text is cut to start at the
							// time label, dropping event details; if the label is absent,
							// IndexOfInvariant yields -1 and only the room name remains. With Read
							// access or more, timeIndex stays 0, so the whole hover text follows
							// the room name.
							int timeIndex = 0;
							if (share.Access < ShareAccess.Read) //Private Rooms
								timeIndex = eo.HoverText.IndexOfInvariant(GlobalStrings.Time);

							// Every room occurrence shows the reserved text instead of the event's
							// own title.
							eo.Text = GlobalStrings.RoomReserved;
							eo.HoverText = string.Format("{0}: {1}{2}", GlobalStrings.Room, share.FriendlyName, timeIndex > -1 ? "<br />\r\n" + eo.HoverText.Substring(timeIndex) : "");
							roomOccurrences.Add(new EventOccurrenceAndType { Occurrence = eo, Type = OccurrenceType.Room, Color = roomCalColor });
						}
					}
				}
			}

			//Return the instances
			return roomOccurrences.Union(taskOccurrences.Union(calendarOccurrences)).ToList().OrderBy(o => o.Occurrence.Start).ToList();
		}

		/// <summary>
		/// Writes one div per occurrence into the cell, choosing markup by type. Uid, Url and
		/// HoverText are sanitized for attributes. Text is inserted as markup; for calendar and
		/// room items it was built in BuildEventOccurrence with the summary and location
		/// HTML-encoded.
		/// </summary>
		private void WriteDayCell(System.Web.UI.HtmlControls.HtmlTableCell cell, List<EventOccurrenceAndType> dayOccurrences)
		{			
			foreach (var instance in dayOccurrences)
			{
				if (instance.Type == OccurrenceType.Calendar)
				{
					var todayHeaderStyles = string.Empty;
					// All-day events get a striped gradient of the foreground and base colours,
					// and timed events a plain background. CalculateForeground picks the text
					// colour for the given background.
					if (instance.Occurrence.IsAllDay)
					{
						todayHeaderStyles = string.Format("style='background: linear-gradient(-45deg, {1}, {1} 10px, {0} 1px, {0}); color: {1};'", instance.Color, EvbeDex.Common.Utilities.ColorFunctions.CalculateForeground(instance.Color));
					}
					else
					{
						todayHeaderStyles = string.Format("style='background-color:{0}; color: {1};'", instance.Color, EvbeDex.Common.Utilities.ColorFunctions.CalculateForeground(instance.Color));
					}
					// Recurring items get an icon whose variant depends on whether the background
					// is dark. Placeholders {0} to {2} are filled with empty strings.
					cell.Controls.Add(new System.Web.UI.LiteralControl(string.Format("<div class='item apt{0} {1}{2}' {8} caluid='{3}' calurl='{4}' calhovertext='{5}'>{6}<p class='item-details'>{7}</p></div>", "", "", "", XSSHelper.SanitizeForAttribute(instance.Occurrence.Uid), XSSHelper.SanitizeForAttribute(instance.Occurrence.Url), XSSHelper.SanitizeForAttribute(instance.Occurrence.HoverText), instance.Occurrence.IsRecurring ? EvbeDex.Common.Utilities.ColorFunctions.IsDarkBackground(instance.Color) ? "<div class='recurring'></div>" : "<div class='recurring-light'></div>" : "", instance.Occurrence.Text, todayHeaderStyles)));
				}
				else if (instance.Type == OccurrenceType.Task)
				{
					var hover = XSSHelper.SanitizeForAttribute(instance.Occurrence.HoverText);
					var todayHeaderStyles = string.Format("style='background-color:{0}; color:{1};'", instance.Color, EvbeDex.Common.Utilities.ColorFunctions.CalculateForeground(instance.Color));

					cell.Controls.Add(new System.Web.UI.LiteralControl(string.Format("<div class='item task {0}' {6} caluid='{2}' calurl='{3}' calhovertext='{5}'>{4}<p class='item-details'>{1}</p></div>", "", instance.Occurrence.Text, XSSHelper.SanitizeForAttribute(instance.Occurrence.Uid), XSSHelper.SanitizeForAttribute(instance.Occurrence.Url), "", hover, todayHeaderStyles)));
				}
				else if (instance.Type == OccurrenceType.Room)
				{
					var hover = XSSHelper.SanitizeForAttribute(instance.Occurrence.HoverText);
					var todayHeaderStyles = string.Format("style='background-color:{0}; color:{1};'", instance.Color, EvbeDex.Common.Utilities.ColorFunctions.CalculateForeground(instance.Color));

					// Room items carry an empty caluid and calurl, so only the hover text
					// identifies them.
					cell.Controls.Add(new System.Web.UI.LiteralControl(string.Format("<div class='item apt{0} {1}{2}' {8} caluid='{3}' calurl='{4}' calhovertext='{5}'>{6}<p class='item-details'>{7}</p></div>", "", "", "", "", "", hover, instance.Occurrence.IsRecurring ? EvbeDex.Common.Utilities.ColorFunctions.IsDarkBackground(instance.Color) ? "<div class='recurring'></div>" : "<div class='recurring-light'></div>" : "", instance.Occurrence.Text, todayHeaderStyles)));
				}
			}
		}

		/// <summary>
		/// Picks a colour for the event and builds the display text, then lets the base class build
		/// the occurrence and replaces only its Text.
		/// </summary>
		protected override EventOccurrence BuildEventOccurrence(string mapped, CalendarEvent evt, DateTime[] results, TimeSpan dur, string userName, ShareConnectorData scd, UserMailSettingsData umsd, string itemID, DateTime local)
		{
			string color = null;
			if (umsd != null)
			{
				foreach (var setting in umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
				{
					// && binds tighter than ||, so this matches the default calendar when itemID
					// is empty, or any calendar whose UID equals itemID; the first match wins.
					if (setting.IsDefault && itemID.IsNullOrEmpty() || setting.UID == itemID)
					{
						color = setting.CalendarViewColor;
						break;
					}
				}
			}
			else if (scd != null)
			{
				color = scd.CalendarColor;
			}

			if (color == null)
				color = ColorFunctions.NextColor;

			// This colour only sets the text colour of the location line; the item's background
			// comes from the Color that GetEventAndTaskList assigns.
			var foregroundText = string.Format("style='color:{0};'", ColorFunctions.CalculateForeground(color));
			string hiddenLocation = evt.Location.HasValue() ? " <div class='location' " + foregroundText + ">(" + HttpUtility.HtmlEncode(evt.Location) + ")</div>" : "";
			var display = string.Format("{0}{1}", HttpUtility.HtmlEncode(evt.Summary), hiddenLocation);

			// Shared items show busy text instead of details when the share grants only
			// availability, or when the event is not public and access is below Read.
			if (scd != null && (scd.Access == ShareAccess.Availability || evt.Class != ClassTypes.Public && scd.Access < ShareAccess.Read))
				display = GlobalStrings.BusyTime;

			var occurrence = base.BuildEventOccurrence(mapped, evt, results, dur, userName, scd, umsd, itemID, local);			
			occurrence.Text = display;

			return occurrence;
		}

		/// <summary>
		/// Pairs an occurrence with its kind and background colour, so WriteDayCell can choose the
		/// markup and styling for each item.
		/// </summary>
		[DoNotObfuscateType]
		private class EventOccurrenceAndType
		{
			public EventOccurrence Occurrence { get; set; }
			public OccurrenceType Type { get; set; }
			public string Color { get; set; }
		}

		/// <summary>
		/// The kind of item selects the markup branch in WriteDayCell.
		/// </summary>
		[DoNotObfuscateType]
		private enum OccurrenceType
		{
			Task,
			Calendar,
			Room
		}
	}
}
