using System;

namespace EvbeDex.ZallaLio.Remoting
{
	#region ReportingOffsetType Enum
	/// <summary>
	/// Unit for a reporting offset.
	/// </summary>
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
