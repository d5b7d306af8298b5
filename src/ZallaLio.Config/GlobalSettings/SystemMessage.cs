using System;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// A message the server sends on its own (password expiry, mailbox size limit...), by key, with
	/// its sender and text.
	/// </summary>
	[Serializable]
	public class SystemMessage
	{
		public string Key { get; set; }
		public string Subject { get; set; }
		public string SenderName { get; set; }
		public string SenderEmail { get; set; }
		public string Message { get; set; }
	}
}
