using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// One open GetStreamingEvents connection the web asks the service about: the mailbox, the
	/// subscription, and the watermark the connection last received ("" before its first answer).
	/// </summary>
	[Serializable]
	public class EwsStreamingEventsRequest
	{
		public string emailAddress = "";
		public string subscriptionId = "";
		public string watermark = "";
	}
}
