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
        GreyList,
        /// <summary>The instant-messaging (XMPP) server's IP access.</summary>
        XMPP
	}
	#endregion
}
