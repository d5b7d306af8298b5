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
		public string DestinationAddress { get; set; } = string.Empty;
		public string statusString { get; set; } = string.Empty;
	}
}
