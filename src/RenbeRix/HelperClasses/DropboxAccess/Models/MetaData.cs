namespace RenbeRix.HelperClasses.DropboxAccess.Models
{
	/// <summary>
	/// An entry of a Dropbox folder's listing: a file or a folder (its ".tag").
	/// </summary>
	public class MetaData
	{
		public string name;
	}
}
