using System;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// The servers the autodiscover answers name; an empty host or port means the host the request
	/// came to and the protocol's usual port.
	/// </summary>
	[Serializable]
	public class AutodiscoverSettings
	{
		public string ActivesyncHost = "";
		public string EWSHost = "";
		public string IMAPHost = "";
		public string IMAPPort = "";
		public bool IMAPSSL = false;
		public string POPHost = "";
		public string POPPort = "";
		public bool POPSSL = false;
		public string SMTPHost = "";
		public string SMTPPort = "";
		public bool SMTPSSL = false;
	}
}
