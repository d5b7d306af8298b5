using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// The service's answer to one EwsStreamingEventsRequest: the events since the request's
	/// watermark (none is a keep-alive) and the watermark to send next time.
	/// </summary>
	[Serializable]
	public class EwsStreamingEventsResponse
	{
		public string emailAddress = "";
		public string subscriptionId = "";
		public string watermark = "";
		public EwsStreamingEvent[] events = new EwsStreamingEvent[0];
	}
}
