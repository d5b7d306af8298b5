using System;

namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// A meeting invitation the user declined: the event's UID and when it was declined (UTC).
	/// </summary>
	[Serializable]
	public class DeclinedEvent
	{
		public string UID = "";
		public DateTime DateTime = DateTime.MinValue;
	}
}
