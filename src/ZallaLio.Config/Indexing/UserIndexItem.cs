using System;

namespace ZallaLio.Config.Indexing
{
	/// <summary>
	/// A mailbox waiting for, or going through, the search indexer.
	/// </summary>
	[Serializable]
	public class UserIndexItem
	{
		public string UserName { get; set; } = string.Empty;
		public string Domain { get; set; } = string.Empty;
	}
}
