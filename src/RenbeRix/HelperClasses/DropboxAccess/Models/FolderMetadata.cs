namespace RenbeRix.HelperClasses.DropboxAccess.Models
{
	/// <summary>
	/// A folder of a Dropbox folder's listing.
	/// </summary>
	public class FolderMetadata : MetaData
	{
		public string id;
	}
}
