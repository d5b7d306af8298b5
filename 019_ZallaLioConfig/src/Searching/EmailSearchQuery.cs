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

		public EmailSearchQuery(string searchersEmailAddress)
		{
			SearchersEmailAddress = searchersEmailAddress;
		}
	}
}
