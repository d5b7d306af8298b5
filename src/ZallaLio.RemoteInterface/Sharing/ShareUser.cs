using System;

namespace ZallaLio.RemoteInterface.Sharing
{
	/// <summary>
	/// Who an item is shared with, and the access given: a user name, or else a user group's id.
	/// </summary>
	[Serializable]
	public class ShareUser
	{
		public string User;
		public string Group;
		public ShareAccess Access;
	}
}
