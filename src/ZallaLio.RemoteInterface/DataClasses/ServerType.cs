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
        XMPP,
        /// <summary>Webmail logins (the web interface's own brute-force blocks; the service has none).</summary>
        Webmail,
        /// <summary>Exchange ActiveSync (the web interface's own pending pings; the service has none).</summary>
        EAS
	}
	#endregion
}
