/*
 * Which online help is offered: full, specialized, or at a custom URL.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region OnlineHelpType Enum
	public enum OnlineHelpType
	{
		Full,
		Specialized,
		CustomUrl
	}
	#endregion
	
}
