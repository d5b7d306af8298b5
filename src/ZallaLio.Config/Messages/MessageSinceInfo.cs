using System;

namespace ZallaLio.Config.Messages
{
	/// <summary>
	/// A message that came into a folder after a given uid: its uid, subject and sender.
	/// </summary>
	[Serializable]
	public class MessageSinceInfo
	{
		public uint UID { get; set; }
		public string Subject { get; set; } = string.Empty;
		public string From { get; set; } = string.Empty;
	}
}
