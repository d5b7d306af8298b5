using System;

namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// One day of the user's business hours: whether it is a working day and the hours it runs.
	/// </summary>
	[Serializable]
	public class BusinessHourDay
	{
		public DayOfWeek Day;
		public bool Enabled;
		public TimeSpan Start = new TimeSpan(8, 0, 0);
		public TimeSpan End = new TimeSpan(17, 0, 0);
	}
}
