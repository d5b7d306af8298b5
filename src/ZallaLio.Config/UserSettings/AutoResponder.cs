using System;

namespace ZallaLio.Config.UserSettings
{
	/// <summary>
	/// A user's auto-response: whether it is on, its message, how often a sender gets it and the
	/// dates it is active between.
	/// </summary>
	[Serializable]
	public class AutoResponder
	{
		public bool Enabled;
		public string Subject = "";
		public string Body = "";
		public bool IsHTML;
		public AutoResponseRestrictionOptions Restriction = AutoResponseRestrictionOptions.OncePerDayPerSender;
		public bool UseActiveDateRange;
		/// <summary>
		/// Respond only to messages addressed to the user directly (kept in the user's mail
		/// settings).
		/// </summary>
		public bool autoRespondOnDirectMailOnly;
		public DateTime StartDateUtc = DateTime.MinValue;
		public DateTime EndDateUtc = DateTime.MaxValue;

		public AutoResponder()
		{
		}

		public AutoResponder(bool enabled, string subject, string body, bool isHtml)
			: this(enabled, subject, body, isHtml, AutoResponseRestrictionOptions.OncePerDayPerSender)
		{
		}

		public AutoResponder(bool enabled, string subject, string body, bool isHtml, AutoResponseRestrictionOptions restriction)
		{
			Enabled = enabled;
			Subject = subject;
			Body = body;
			IsHTML = isHtml;
			Restriction = restriction;
		}
	}
}
