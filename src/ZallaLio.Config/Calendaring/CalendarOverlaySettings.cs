using System;

namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// Which other items the calendar views lay over the events: the other calendars, the contacts'
	/// dates and the tasks.
	/// </summary>
	[Serializable]
	public class CalendarOverlaySettings
	{
		public bool Calendars;
		public bool Contacts;
		public bool Tasks;
	}
}
