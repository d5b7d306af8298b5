using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members the web's EWS GetStreamingEvents thread (EWS/EWSStreamingEventsThread.cs) calls
	/// through RemoteWrapper.Ews.cs.
	/// </summary>
	public partial interface IMail
	{
		List<EwsStreamingEventsResponse> EwsGetStreamingEventsResponses(string sessionStr, EwsStreamingEventsRequest[] requests);
		void EwsUnregisterStreamingSubscription(string sessionStr, string subscriptionId);
	}
}
