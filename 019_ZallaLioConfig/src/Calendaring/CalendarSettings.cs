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
	}
}
