using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Remoting calls of the EWS GetStreamingEvents thread: the events for every open connection,
    /// and forgetting a subscription whose connection closed.
    /// </summary>
    public static partial class RemoteWrapper
    {
        public static List<EwsStreamingEventsResponse> EwsGetStreamingEventsResponses(UserData usr, EwsStreamingEventsRequest[] requests)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.EwsGetStreamingEventsResponses(sessionStr, requests));
        }

        public static void EwsUnregisterStreamingSubscription(UserData usr, string subscriptionId)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.EwsUnregisterStreamingSubscription(sessionStr, subscriptionId));
        }
    }
}
