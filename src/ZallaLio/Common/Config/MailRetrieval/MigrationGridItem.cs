using System;

namespace ZallaLio.Common.Config.MailRetrieval
{
	/// <summary>
	/// A row of the current migrations grid: a queued or running mailbox migration.
	/// </summary>
	[Serializable]
	public class MigrationGridItem
	{
		public Guid ID { get; set; }
		/// <summary>The mailbox the migration brings mail into.</summary>
		public string DestinationAddress { get; set; } = string.Empty;
		/// <summary>The migration's state as the grid shows it.</summary>
		public string statusString { get; set; } = string.Empty;
	}
}
