using System;

namespace RenbeRix.HelperClasses.Misc
{
	/// <summary>
	/// A start and end date for a named period ("TODAY", "LAST30DAYS", "LASTMONTH"...), in the
	/// user's local days as RenbeRix.Reports.DateRangeHelper works them out.
	/// </summary>
	public static class DateRangeHelper
	{
		/// <summary>
		/// A range of dates; End is the last millisecond of its last day.
		/// </summary>
		public class DateRange
		{
			public DateTime Start { get; set; }
			public DateTime End { get; set; }
		}

		/// <summary>
		/// The range of the named period; an unknown or empty name gives the seven days before
		/// today.
		/// </summary>
		public static DateRange FromNamedPeriod(string period)
		{
			RenbeRix.Reports.DateRangeHelper helper = new RenbeRix.Reports.DateRangeHelper();
			helper.SetDateRange(period ?? string.Empty);
			return new DateRange { Start = helper.DTStart, End = helper.DTEnd };
		}
	}
}
