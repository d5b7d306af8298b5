using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Size of a user's mailbox.
	/// </summary>
	[Serializable]
	public class MailboxInformation
	{
		public long SizeInBytes;
	}
}
