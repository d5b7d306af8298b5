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
		/// <summary>
		/// The folder searched ("": all of them); flags the messages must have set (true) or unset (false);
		/// only messages with attachments; values per field; the text in the message contents only.
		/// </summary>
		public string FolderToSearch = "";
		public System.Collections.Generic.Dictionary<EmailSearchMessageFlags, bool> SearchFlags = new System.Collections.Generic.Dictionary<EmailSearchMessageFlags, bool>();
		public bool WithAttachmentsOnly;
		public System.Collections.Generic.Dictionary<string, string> SearchFieldValueMap = new System.Collections.Generic.Dictionary<string, string>();
		public bool UseContentFieldOnly;

		public EmailSearchQuery(string searchersEmailAddress)
		{
			SearchersEmailAddress = searchersEmailAddress;
		}
	}
}
