using System;
using System.Collections.Generic;

namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// A folder of a user's file storage with its files and subfolders. Paths are the names from
	/// the root down, each followed by '\' (the root's path is "\").
	/// </summary>
	[Serializable]
	public class StoredFolderData
	{
		public string Name { get; set; } = string.Empty;
		public StoredFolderData Parent { get; set; }
		public List<StoredFolderData> Subfolders { get; set; } = new List<StoredFolderData>();
		public List<StoredFileData> Files { get; set; } = new List<StoredFileData>();

		public string GetPath()
		{
			return Parent == null ? "\\" : Parent.GetPath() + Name + "\\";
		}
	}
}
