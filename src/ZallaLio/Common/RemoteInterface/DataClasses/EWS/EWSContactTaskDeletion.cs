using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// A contact, task, appointment or note a user deleted, by its guid, and when (UTC); EWS
	/// reports its folder as changed to clients that synced before then.
	/// </summary>
	[Serializable]
	public class EWSContactTaskDeletion
	{
		public string Guid { get; set; }
		public DateTime DeletedUtc { get; set; }
	}
}
