using System;

namespace ZallaLio.Config.MessageArchive
{
	/// <summary>
	/// ArchiveSettings - Configuration, use and storage information related
	/// to the entire server
	/// </summary>
	[Serializable]
	public sealed class ArchiveSettings
	{
		// Determines whether to archive all incoming messages
		public bool archiveAllIncomingMessages;
		// Determines whether to archive all outgoing messages
		public bool archiveAllOutgoingMessages;
		// The message archive rules for the domains
        public MessageArchiveRule[] domainArchiveRules = new MessageArchiveRule[0];
		// The limit of the domain's archived message data storage
		public int archivedDataLimitInMB = 100;
	}
}
