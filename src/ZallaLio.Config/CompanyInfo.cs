using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// What the login page shows for the server or a domain: the HTML of the login area (when
	/// ShowLoginAreaHTML), the login text and the help link with its text (each when enabled).
	/// </summary>
	[Serializable]
	public class CompanyInfo
	{
		public string HTMLDisplayBadge { get; set; } = string.Empty;
		public string CustomLoginText { get; set; } = string.Empty;
		public bool CustomLoginTextEnabled { get; set; }
		public string CustomHelpLink { get; set; } = string.Empty;
		public bool CustomHelpLinkEnabled { get; set; }
		public bool ShowLoginAreaHTML { get; set; }
		public string CustomHelpText { get; set; } = string.Empty;
	}
}
