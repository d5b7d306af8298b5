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
	}
}
