namespace RenbeRix.HelperClasses.DropboxAccess.Models
{
	/// <summary>
	/// A file of a Dropbox folder's listing.
	/// </summary>
	public class FileMetadata : MetaData
	{
		public string id;
	}
}
