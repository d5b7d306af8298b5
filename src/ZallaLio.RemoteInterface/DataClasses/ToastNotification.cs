using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A pop-up notice for a signed-in user.
	/// </summary>
	[Serializable]
	public class ToastNotification
	{
		public string Owner { get; set; }
		/// <summary>UTC.</summary>
		public DateTime Time { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
	}
}
