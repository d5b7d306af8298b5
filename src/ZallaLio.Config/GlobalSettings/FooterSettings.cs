using System;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// The footer the system adds to outgoing messages, and whether domains may set their own.
	/// </summary>
	[Serializable]
	public class FooterSettings
	{
		public bool Enabled = false;
		public string FooterText = "";
		public bool AllowOverride = false;
		public bool ApplyToMailingLists = false;
	}
}
