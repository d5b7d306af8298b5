using System;

namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// A file of a user's file storage: its id (stable while it keeps its path), name, size in
	/// bytes, when it was added (UTC), and whether and until when (null: no end) it is published
	/// for download by link, with the link's password (empty: none).
	/// </summary>
	[Serializable]
	public class StoredFileData
	{
		public Guid ID { get; set; }
		public string FileName { get; set; } = string.Empty;
		public long Size { get; set; }
		public DateTime DateAdded { get; set; }
		public bool Published { get; set; }
		public DateTime? PublishedUntil { get; set; }
		public string Password { get; set; } = string.Empty;
	}
}
