/*
 * Kind of account a statistic belongs to; Unknown is zero and the default.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{	
	#region StatAccountType Enum
	public enum StatAccountType
	{
		Unknown,
		User,
		Alias,
        List
	}
	#endregion
}
