using System;

namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// A user's whole file storage, as a folder tree.
	/// </summary>
	[Serializable]
	public class FileStoreData
	{
		public StoredFolderData RootFolder { get; set; }

		/// <summary>
		/// The folder of the path (as StoredFolderData.GetPath gives it), or null.
		/// </summary>
		public StoredFolderData GetFolder(string path)
		{
			StoredFolderData folder = RootFolder;
			foreach (string name in (path ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// The pages name the root "root folder" (frmPopupLinkFileFromStorage).
				if (folder == RootFolder && string.Equals(name, "root folder", StringComparison.OrdinalIgnoreCase))
					continue;
				folder = folder == null ? null : folder.Subfolders.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
			}
			return folder;
		}
	}
}
