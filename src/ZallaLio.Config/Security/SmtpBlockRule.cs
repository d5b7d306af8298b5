using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// A sender the SMTP service is to refuse: an email address (for mail coming in, going out or
	/// both) or an EHLO domain.
	/// </summary>
	[Serializable]
	public class SmtpBlockRule
	{
		public string ID { get; set; }
		public string AddressToBlock { get; set; }
		public string Description { get; set; }
		public SmtpBlockRuleType Type { get; set; }
		public SmtpBlockRuleDirection Direction { get; set; }
	}
}
