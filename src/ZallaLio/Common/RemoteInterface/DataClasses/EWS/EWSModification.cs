using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// A change to an item, by the ID of the folder that holds it.
	/// </summary>
	[Serializable]
	public class EWSModification
	{
		public string FolderID { get; set; }
	}
}
