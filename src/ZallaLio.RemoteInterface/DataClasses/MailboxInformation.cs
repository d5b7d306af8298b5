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
		/// <summary>What the mailbox may still take before its size limit; long.MaxValue without a limit.</summary>
		public long SizeLeftInBytes = long.MaxValue;
	}
}
