using System;

namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// A search of a mailbox's messages by one user: the free text and the window of arrival
	/// dates (MinValue / MaxValue: no limit).
	/// </summary>
	[Serializable]
	public class EmailSearchQuery : SearchQueryBase
	{
		public string SearchersEmailAddress;
		public DateTime MessagesSince = DateTime.MinValue;
		public DateTime MessagesBefore = DateTime.MaxValue;
		/// <summary>
		/// Message-ID header values the messages must carry (each one: the search has no OR).
		/// </summary>
		public System.Collections.Generic.List<string> MessageIDs = new System.Collections.Generic.List<string>();

		public EmailSearchQuery(string searchersEmailAddress)
		{
			SearchersEmailAddress = searchersEmailAddress;
		}
	}
}
