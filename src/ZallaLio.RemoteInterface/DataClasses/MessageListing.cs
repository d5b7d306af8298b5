using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A page of a folder's message list and the number of messages the whole folder holds.
	/// </summary>
	[Serializable]
	public class MessageListing
	{
		public MessageInfo[] MessageInfoList = new MessageInfo[0];
		public int MailboxMessageCount;
		/// <summary>
		/// When the listing was taken (UTC ticks).
		/// </summary>
		public long LastUpdate = DateTime.UtcNow.Ticks;
	}
}
