namespace RenbeRix.HelperClasses.GoogleDrive
{
	/// <summary>
	/// A file or folder of a Google Drive folder's listing (Drive API v2 fields).
	/// </summary>
	public class DriveFile
	{
		public string id;
		public string title;
		public string mimeType;
		public string webContentLink;

		public bool IsFolder
		{
			get { return mimeType == "application/vnd.google-apps.folder"; }
		}
	}
}
