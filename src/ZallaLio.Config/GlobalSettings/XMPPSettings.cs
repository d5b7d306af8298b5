using System;
using System.Collections.Generic;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// The chat (XMPP) listener's connection limit and the web chat listener addresses.
	/// </summary>
	[Serializable]
	public class XMPPSettings
	{
		public int xmppConnections = 1000;
		public List<string> WebChatUris = new List<string>();
	}
}
