/*
 * Unit in which a reporting offset is counted: days, weeks, months or years.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	#region ReportingOffsetType Enum
	[Serializable]
	public enum ReportingOffsetType
	{
		Days,
		Weeks,
		Months,
		Years
	}
	#endregion
	
}
