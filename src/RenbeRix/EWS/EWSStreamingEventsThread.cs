using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.DataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public static class EwsStreamingEventsThread
    {
        private static Dictionary<string, List<EwsHandlerState>> requestsDict = new Dictionary<string, List<EwsHandlerState>>();
        private static object requestsDictLockObj = new object();
        public static bool IsUpdating = false;
        public static DateTime nextConnectionsLogTime = DateTime.Now.AddMinutes(15);

        /// <summary>
        /// Executed on a timer to process all EWS GetStreamingEvents requests 
        /// </summary>
        public static void StreamingEventTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Skips a tick while the previous one is still running, so slow fetches do not
            // overlap.
            if (IsUpdating)
            {
                return;
            }
            IsUpdating = true;
            string lastAddress = "";
            string lastsubscriptionId = "";
            try
            {
                // Only the count check is locked; the dictionary is read again under the lock by
                // each helper, so its contents can change between these steps.
                lock (requestsDictLockObj)
                {
                    if (requestsDict.Count == 0)
                    {
                        return;
                    }
                }
                // Runs before the fetch so the summary reflects connections as they stand at the
                // start of this tick.
                LogCurrentConnections();
                EwsStreamingEventsRequest[] eventsRequests = GetStreamingEventsRequests();

                var eventsResponses = RemoteWrapper.EwsGetStreamingEventsResponses(UserData.Empty, eventsRequests);
                foreach (var eventsResponse in eventsResponses)
                {
                    lastAddress = eventsResponse.emailAddress;
                    lastsubscriptionId = eventsResponse.subscriptionId;
                    // Each response is handled in its own try so one failing user does not stop
                    // delivery to the rest.
                    try
                    {
                        ProcessConnectionsForUser(eventsResponse);
                    }
                    catch (Exception ex)
                    {
                        Utility.AddEWSLog($"Error in Streaming Events Thread\r\n\tLast Processing Address: {lastAddress}, SubscriptionId: {lastsubscriptionId}\r\n\tError: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                // The last address and subscription id show which response was in progress when
                // the outer failure happened, or are empty if it failed before any response.
                Utility.AddEWSLog($"Error in Streaming Events Thread\r\n\tLast Processing Address: {lastAddress}, SubscriptionId: {lastsubscriptionId}\r\n\tError: {ex.Message}");
            }
            finally
            {
                // Cleared even after an early return or an exception, otherwise every later tick
                // would be skipped.
                IsUpdating = false;
            }
        }

        /// <summary>
        /// Send a response to waiting requests, or remove them if stale
        /// </summary>
        private static void ProcessConnectionsForUser(EwsStreamingEventsResponse eventsResponse)
        {
            //Remove Stale Connections
            List<EwsHandlerState> requests;
            List<EwsHandlerState> deadConnections = new List<EwsHandlerState>();
            EwsHandlerState[] allEwsAsyncStates;

            // Keys are the trimmed, lower-cased address, so the same mailbox with different case
            // or surrounding spaces maps to one list.
            string hashKey = GetRequestsHashKey(eventsResponse.emailAddress);
            lock (requestsDictLockObj)
            {
                if (!requestsDict.TryGetValue(hashKey, out requests))
                {
                    return;
                }
                // Copied to an array under the lock so the loop below can send responses and check
                // connections without holding the lock, while other threads add or remove
                // requests.
                allEwsAsyncStates = requests.ToArray();
            }

            foreach (EwsHandlerState ewsHandlerState in allEwsAsyncStates)
            {
                //Make sure the client connection is still alive
                if (ewsHandlerState.getStreamingEventsXmlTranslator.SubscriptionIds.Length == 0 || !ewsHandlerState.TheContext.Response.IsClientConnected)
                {
                    deadConnections.Add(ewsHandlerState);
                    continue;
                }

                // Only the first subscription id of a request is used, both here and when building
                // the fetch requests.
                if (eventsResponse.subscriptionId.EqualsInvariant(ewsHandlerState.getStreamingEventsXmlTranslator.SubscriptionIds[0]))
                {
                    //Connection reached timeout
                    if (ewsHandlerState.IsTimedOut)
                    {
                        deadConnections.Add(ewsHandlerState);
                        continue;
                    }
                    ewsHandlerState.SendGetStreamingEventsResponse(eventsResponse);
                }
            }

            //Remove / Close dead connections
            lock (requestsDictLockObj)
            {
                foreach (EwsHandlerState state in deadConnections)
                {
                    hashKey = GetRequestsHashKey(state.user.EmailAddress);
                    if (requestsDict.TryGetValue(hashKey, out requests))
                    {
                        state.Close();
                        if (state.getStreamingEventsXmlTranslator.SubscriptionIds.Length > 0)
                        {
                            RemoteWrapper.EwsUnregisterStreamingSubscription(state.user, state.getStreamingEventsXmlTranslator.SubscriptionIds[0]);
                        }
                        // An emptied list is left in the dictionary here, unlike in
                        // RemoveAsncRequest, so the count check in the timer still sees a key for
                        // that address.
                        requests.Remove(state);
                    }
                }
            }
        }

        private static EwsStreamingEventsRequest[] GetStreamingEventsRequests()
        {
            List<EwsStreamingEventsRequest> retVal = new List<EwsStreamingEventsRequest>();
            lock (requestsDictLockObj)
            {
                // One request is built per state, so a user with three subscribed connections
                // produces three requests sharing the address from the first state in the list.
                foreach (List<EwsHandlerState> states in requestsDict.Values.ToArray())
                {
                    // Lists can be empty after dead connections are removed, and are skipped
                    // because there is no state to take an address from.
                    if (states.Count == 0)
                    {
                        continue;
                    }
                    string deliveryAddress = states[0].user.EmailAddress;
                    //subscriptionId, watermark
                    foreach (EwsHandlerState state in states)
                    {
                        if (state.getStreamingEventsXmlTranslator.SubscriptionIds.Length == 0)
                        {
                            continue;
                        }

                        EwsStreamingEventsRequest eventsRequest = new EwsStreamingEventsRequest();
                        eventsRequest.emailAddress = states[0].user.EmailAddress;
                        eventsRequest.subscriptionId = state.getStreamingEventsXmlTranslator.SubscriptionIds[0];
                        // Each connection sends its own watermark so events are fetched from where
                        // that connection last stopped.
                        eventsRequest.watermark = state.watermark;
                        retVal.Add(eventsRequest);
                    }
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Thread safe method to add new EWS GetStreamingEvents requests
        /// </summary>
        /// <param name="ewsHandlerState"></param>
        public static void AddNewAsyncRequest(EwsHandlerState ewsHandlerState)
        {
            lock (requestsDictLockObj)
            {
                string hashKey = GetRequestsHashKey(ewsHandlerState.user.EmailAddress);
                if (!requestsDict.TryGetValue(hashKey, out List<EwsHandlerState> requests))
                {
                    // Creates the list on first use for an address and stores it in the dictionary
                    // before adding to it.
                    requestsDict[hashKey] = requests = new List<EwsHandlerState>();
                }
                requests.Add(ewsHandlerState);
            }
        }

        /// <summary>
        /// Remove Request from GetStreamingEvent Thread lists
        /// </summary>
        public static void RemoveAsncRequest(EwsHandlerState state)
        {
            lock (requestsDictLockObj)
            {
                string hashKey = GetRequestsHashKey(state.user.EmailAddress);
                if (!requestsDict.TryGetValue(hashKey, out List<EwsHandlerState> requests))
                {
                    return;
                }
                requests.Remove(state);
                //Remove the entire dictionary key if the list becomes empty
                if (requests.Count == 0)
                {
                    requestsDict.Remove(hashKey);
                }
            }
        }

        private static void UnregisterStreamingSubscription(EwsHandlerState state)
        {
        }

        private static string GetRequestsHashKey(string emailAddress)
        {
            return emailAddress.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Logs current connections every 15 minutes
        /// </summary>
        private static void LogCurrentConnections()
        {
            // Compared against local time; the next run is always set fifteen minutes after this
            // log, for example a run at 10:00 schedules the next at 10:15.
            if (DateTime.Now < nextConnectionsLogTime)
            {
                return;
            }

            var sb = new StringBuilder();
            try
            {
                sb.AppendLine("Streaming Events Connections");
                lock (requestsDictLockObj)
                {
                    foreach (var handlerStateList in requestsDict.Values.ToArray())
                    {
                        LogCurrentConnections(sb, handlerStateList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are written into the summary text itself so they reach the log through
                // the same call.
                sb.AppendFormat("An error occurred attempting to log current streaming events connections: {0}\r\n", ex.Message);
            }

            //Always queue next run to prevent a potentially endless loop of logging errors
            try
            {
                Utility.AddEWSLog(sb.ToString());
            }
            catch
            {

            }
            nextConnectionsLogTime = DateTime.Now.AddMinutes(15);
        }
        private static void LogCurrentConnections(StringBuilder sb, List<EwsHandlerState> handlerStateList)
        {
            try
            {
                if (handlerStateList.Count == 0)
                {
                    return;
                }

                string userEmail = handlerStateList[0].user.EmailAddress;
                sb.AppendFormat("\t{0} has {1} connections\r\n", userEmail, handlerStateList.Count);

                int i = 0;
                foreach (var handlerState in handlerStateList)
                {
                    // Requests with no subscription id are listed with a placeholder rather than
                    // skipped, so the counted total matches the lines.
                    string subscriptionId = handlerState.getStreamingEventsXmlTranslator.SubscriptionIds.Length > 0 ? handlerState.getStreamingEventsXmlTranslator.SubscriptionIds[0] : "???";
                    // Whole minutes are truncated, so a connection open for 14.9 minutes is shown
                    // as 14.
                    int minutes = (int)(DateTime.Now - handlerState.Created).TotalMinutes;
                    sb.AppendFormat("\t\t{0}. {1} open for {2} minutes\r\n", i + 1, subscriptionId, minutes);
                    i++;
                }
            }
            catch (Exception ex)
            {
                sb.AppendFormat("\tError: {0}\r\n", ex.Message);
            }
        }
    }
}
