using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	#region ServerType Enum
	/// <summary>
	/// Server services that statistics and blocking can refer to.
	/// </summary>
	public enum ServerType
	{
		Smtp,
		Imap,
		Pop,
		Delivery,
		LDAP,
        EmailHarvesting,
        GreyList
	}
	#endregion
}
