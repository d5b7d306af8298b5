using System;

namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// A user's calendar options: months after which old events are cleaned, and the weather shown
	/// for a postal code.
	/// </summary>
	[Serializable]
	public class CalendarSettings
	{
		public int AutoCleanMonths;
		public bool ShowWeather;
		public string ZipCode = "";
		/// <summary>How each of the user's calendars, task lists and address books is shown.</summary>
		public System.Collections.Generic.List<global::ZallaLio.Config.CalendarTaskViewSettings> ViewSettings = new System.Collections.Generic.List<global::ZallaLio.Config.CalendarTaskViewSettings>();
		/// <summary>The view the calendar opens in.</summary>
		public string DefaultView = "";
		public string DefaultCalendar = "";
		public bool ShowWeekendsMonthly = true;
		public bool ShowWeekendsWeekly = true;
		public bool ShowTaskStarts;
		public bool ShowTaskDues = true;
		public bool HideCompleteTasks;
		public bool AddInviteAsTentative;
		public CalendarOverlaySettings OverlaySettings = new CalendarOverlaySettings();
		/// <summary>The business hours, one entry a day (ToDictionary fills in the days missing).</summary>
		public System.Collections.Generic.List<BusinessHourDay> BusinessHours = new System.Collections.Generic.List<BusinessHourDay>();

		/// <summary>
		/// The business hours by day. The entries are the stored ones, so changing them changes these
		/// settings; a day without one gets 08:00 to 17:00, a working day from Monday to Friday.
		/// </summary>
		public System.Collections.Generic.Dictionary<DayOfWeek, BusinessHourDay> ToDictionary()
		{
			var days = new System.Collections.Generic.Dictionary<DayOfWeek, BusinessHourDay>();
			foreach (BusinessHourDay day in BusinessHours)
				days[day.Day] = day;
			foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
			{
				if (days.ContainsKey(dayOfWeek))
					continue;
				var day = new BusinessHourDay { Day = dayOfWeek, Enabled = dayOfWeek != DayOfWeek.Saturday && dayOfWeek != DayOfWeek.Sunday };
				BusinessHours.Add(day);
				days[dayOfWeek] = day;
			}
			return days;
		}
	}
}
