/*
 * Three ways a kill-list entry is compared: start, end, or whole value.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region KillListCompareType Enum
	public enum KillListCompareType
	{
		BeginsWith,
		EndsWith,
		Equals
	}
	#endregion
	
}
