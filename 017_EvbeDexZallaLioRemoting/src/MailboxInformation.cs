using System;

namespace EvbeDex.ZallaLio.Remoting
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
