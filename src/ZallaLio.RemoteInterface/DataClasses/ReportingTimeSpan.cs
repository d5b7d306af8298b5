/*
 * Preset reporting periods; SevenDays is declared last, so its value is 5, not 2.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region ReportingTimeSpan Enum
	[Serializable]
	public enum ReportingTimeSpan
	{
		OneDay,
		OneWeek,
		ThirtyDays,
		OneMonth,
		OneYear,
        SevenDays
	}
	#endregion
	
}
