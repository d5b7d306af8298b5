using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// The services an IP access entry applies to.
	/// </summary>
	[Flags]
	public enum ProtocolType
	{
		None = 0,
		Smtp = 1,
		Pop3 = 2,
		Imap = 4,
		Xmpp = 8
	}
}
