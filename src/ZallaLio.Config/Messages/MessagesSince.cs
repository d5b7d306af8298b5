using System;
using System.Collections.Generic;

namespace ZallaLio.Config.Messages
{
	/// <summary>
	/// The messages of a folder after a uid, in uid order, and the uid the next look starts after.
	/// </summary>
	[Serializable]
	public class MessagesSince
	{
		public List<MessageSinceInfo> Messages { get; set; } = new List<MessageSinceInfo>();
		public uint HighestUID { get; set; }
	}
}
