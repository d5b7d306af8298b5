/*
 * Serializable snapshot of a calendar view's settings: search text, category, display toggles,
 * per-entry flags for calendars, tasks and rooms, mode, focused date and last clicked item.
 */
#region

using System;
using System.Collections.Generic;
using RenbeRix.Components;

#endregion

namespace RenbeRix.HelperClasses.Calendar
{
	[Serializable]
	public class CalendarState
	{
		/// <summary>
		/// Each new instance gets a fresh id, written as 32 hex digits with no hyphens (the "n"
		/// format).
		/// </summary>
		public string Guid = System.Guid.NewGuid().ToString("n");
		public string SearchString = String.Empty;
		public string Category = String.Empty;
		public bool ShowRecurring = true;
		public bool ShowAllDay = true;
		public bool OverlayCalendars = true;

		/// <summary>
		/// Keyed by string, each with a bool; the three dictionaries start empty.
		/// </summary>
		public Dictionary<string, bool> Calendars = new Dictionary<string, bool>();
		public Dictionary<string, bool> Tasks = new Dictionary<string, bool>();
		public Dictionary<string, bool> Rooms = new Dictionary<string, bool>();

		public CalendarMode Mode;
		public DateTime FocusedDateUTC;
		public string LastClickedItem;
	}
}
