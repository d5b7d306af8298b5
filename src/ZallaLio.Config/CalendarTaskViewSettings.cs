using System;
using ZallaLio.Config.Sharing;

namespace ZallaLio.Config
{
	/// <summary>
	/// How one of a user's calendars, task lists or address books is shown (its name, colour and
	/// where it appears); the user's settings keep one for each (CalendarSettings.ViewSettings),
	/// found by Type and UID (the calendar's name in the store, or a share's item ID).
	/// </summary>
	[Serializable]
	public class CalendarTaskViewSettings
	{
		public ShareType Type;
		public string UID = "";
		public string FriendlyName = "";
		public string CalendarViewColor = "";
		public bool ShowInCalendar;
		public bool ShowInTasks;
		public bool ShowInContacts = true;
		/// <summary>The user's main calendar (task list, address book) of its type.</summary>
		public bool IsDefault;
		/// <summary>The one the user chose to receive new items.</summary>
		public bool IsDefault2;
	}
}
