/*
 * State of one spooled message recipient: completed or still pending.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region SpoolMessageRecipientStatus Enum
	public enum SpoolMessageRecipientStatus
	{
		Completed,
		
		Pending
	}
	#endregion
	
}
