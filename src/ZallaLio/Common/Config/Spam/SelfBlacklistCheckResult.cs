using System;

namespace ZallaLio.Common.Config.Spam
{
	/// <summary>
	/// Whether one of this server's IP addresses is listed by one RBL spam check, and when that
	/// was checked and last changed.
	/// </summary>
	[Serializable]
	public class SelfBlacklistCheckResult
	{
		public string IpAddress { get; set; }
		public string CheckName { get; set; }
		public bool Failed { get; set; }
		public DateTime ResultChange { get; set; }
		public DateTime LastCheckDateTime { get; set; }
	}
}
