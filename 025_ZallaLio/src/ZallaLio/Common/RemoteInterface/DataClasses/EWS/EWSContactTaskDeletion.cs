using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// A note, appointment, contact or task deleted since an EWS sync.
	/// </summary>
	[Serializable]
	public class EWSContactTaskDeletion
	{
	}
}
