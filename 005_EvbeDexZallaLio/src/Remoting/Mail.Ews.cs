using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// EWS streaming subscriptions: the web polls for every open GetStreamingEvents connection,
    /// and the service answers with the messages that arrived in the mailbox's folders since the
    /// connection's watermark (UTC ticks).
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// Streaming subscriptions seen, by subscription id: the address and the time (UTC ticks)
        /// they were first polled, before which no event is reported.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, long>> ewsStreamingSubscriptions = new Dictionary<string, KeyValuePair<string, long>>();

        /// <summary>
        /// One answer per request, in order. A subscription's first poll starts it: it reports
        /// nothing from before. The answer's watermark is the time of this poll.
        /// </summary>
        public List<EwsStreamingEventsResponse> EwsGetStreamingEventsResponses(string sessionStr, EwsStreamingEventsRequest[] requests)
        {
            CheckSession(sessionStr);
            long now = DateTime.UtcNow.Ticks;
            List<EwsStreamingEventsResponse> responses = new List<EwsStreamingEventsResponse>();
            foreach (EwsStreamingEventsRequest request in requests)
            {
                long since;
                lock (ewsStreamingSubscriptions)
                {
                    KeyValuePair<string, long> subscription;
                    if (!ewsStreamingSubscriptions.TryGetValue(request.subscriptionId, out subscription))
                        ewsStreamingSubscriptions[request.subscriptionId] = subscription = new KeyValuePair<string, long>(request.emailAddress, now);
                    since = subscription.Value;
                }
                long watermark;
                if (long.TryParse(request.watermark, NumberStyles.None, CultureInfo.InvariantCulture, out watermark) && watermark > since)
                    since = watermark;

                EwsStreamingEventsResponse response = new EwsStreamingEventsResponse();
                response.emailAddress = request.emailAddress;
                response.subscriptionId = request.subscriptionId;
                response.watermark = now.ToString(CultureInfo.InvariantCulture);
                response.events = EwsNewMailEvents(sessionStr, request.emailAddress, since, now).ToArray();
                responses.Add(response);
            }
            return responses;
        }

        /// <summary>
        /// Forgets a subscription whose connection closed.
        /// </summary>
        public void EwsUnregisterStreamingSubscription(string sessionStr, string subscriptionId)
        {
            CheckSession(sessionStr);
            lock (ewsStreamingSubscriptions)
                ewsStreamingSubscriptions.Remove(subscriptionId);
        }

        /// <summary>
        /// A NewMail event for each message of the address's folders that arrived after since and
        /// up to now; its ids are the EWS ones: the folder's ID, and base64 of "folderID|uid".
        /// </summary>
        private List<EwsStreamingEvent> EwsNewMailEvents(string sessionStr, string email, long since, long now)
        {
            List<EwsStreamingEvent> events = new List<EwsStreamingEvent>();
            MailboxManager mm = FoldersGetManager(email);
            foreach (MailboxInfo info in mm.MailboxNames)
            {
                Mailbox mailbox = mm.GetMailbox(info.name);
                if (mailbox == null)
                    continue;
                List<MailMessage> arrived = new List<MailMessage>();
                mailbox.LockMessageList();
                try
                {
                    foreach (MailMessage message in mailbox.MessageArr)
                    {
                        long arrival = message.InternalDate.ToUniversalTime().Ticks;
                        if (arrival > since && arrival <= now)
                            arrived.Add(message);
                    }
                }
                finally
                {
                    mailbox.UnlockMessageList();
                }
                if (arrived.Count == 0)
                    continue;
                arrived.Sort((x, y) => x.Uid.CompareTo(y.Uid));
                string folderId = GetFolderID(sessionStr, email, info.name);
                foreach (MailMessage message in arrived)
                {
                    EwsStreamingEvent newMail = new EwsStreamingEvent();
                    newMail.timeStamp = message.InternalDate.ToUniversalTime();
                    newMail.modificationType = EWSModificationType.NewMail;
                    newMail.itemId = Convert.ToBase64String(Encoding.UTF8.GetBytes(folderId + "|" + message.Uid));
                    newMail.parentFolderId = folderId;
                    events.Add(newMail);
                }
            }
            return events;
        }
    }
}
