namespace RenbeRix.HelperClasses.Onedrive.Data
{
	/// <summary>
	/// An item of a OneDrive folder's listing ("value"); a folder has a "folder" facet.
	/// </summary>
	public class Value
	{
		public string id;
		public string name;
		public object folder;
	}
}
