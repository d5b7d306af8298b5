using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// A change to one of a user's folders, by the folder's ID.
	/// </summary>
	[Serializable]
	public class EWSFolderModification
	{
		public EWSModificationType ModType { get; set; }
		public string FolderID { get; set; }
	}
}
