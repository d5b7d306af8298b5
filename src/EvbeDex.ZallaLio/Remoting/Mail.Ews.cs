using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

        /// <summary>
        /// A user's EWS pull-sync state, kept while the service runs: the items the user deleted
        /// (by kind: note, task, appointment, contact), the folder changes seen, the folder IDs
        /// of the last look, the pull subscriptions and the last time the user synced over EWS.
        /// </summary>
        private class EwsSyncState
        {
            public readonly Dictionary<string, List<EWSContactTaskDeletion>> Deletions = new Dictionary<string, List<EWSContactTaskDeletion>>();
            public readonly List<KeyValuePair<DateTime, EWSFolderModification>> FolderEvents = new List<KeyValuePair<DateTime, EWSFolderModification>>();
            public HashSet<string> KnownFolderIds;
            public readonly Dictionary<string, EwsPullSubscription> Subscriptions = new Dictionary<string, EwsPullSubscription>();
            public DateTime LastSyncUtc = DateTime.MinValue;
        }

        private class EwsPullSubscription
        {
            public string[] FolderIds;
            public int TimeoutMinutes;
            public DateTime LastPollUtc;
        }

        /// <summary>
        /// The EWS sync state by lower-case address.
        /// </summary>
        private static readonly Dictionary<string, EwsSyncState> ewsSyncStates = new Dictionary<string, EwsSyncState>();

        private static string EwsKey(string email)
        {
            return email.Trim().ToLowerInvariant();
        }

        private static EwsSyncState EwsGetSyncState(string email)
        {
            string key = EwsKey(email);
            EwsSyncState state;
            if (!ewsSyncStates.TryGetValue(key, out state))
                ewsSyncStates[key] = state = new EwsSyncState();
            return state;
        }

        private static void EwsAddDeletions(string email, string kind, IEnumerable<string> guids)
        {
            GetUser(email);
            DateTime now = DateTime.UtcNow;
            lock (ewsSyncStates)
            {
                EwsSyncState state = EwsGetSyncState(email);
                List<EWSContactTaskDeletion> list;
                if (!state.Deletions.TryGetValue(kind, out list))
                    state.Deletions[kind] = list = new List<EWSContactTaskDeletion>();
                foreach (string guid in guids)
                    list.Add(new EWSContactTaskDeletion { Guid = guid, DeletedUtc = now });
            }
        }

        /// <summary>
        /// The deletions of the kind made after since; asking counts as an EWS sync.
        /// </summary>
        private static List<EWSContactTaskDeletion> EwsGetDeletions(string email, string kind, DateTime since)
        {
            GetUser(email);
            lock (ewsSyncStates)
            {
                EwsSyncState state = EwsGetSyncState(email);
                state.LastSyncUtc = DateTime.UtcNow;
                List<EWSContactTaskDeletion> list;
                if (!state.Deletions.TryGetValue(kind, out list))
                    return new List<EWSContactTaskDeletion>();
                return list.Where(d => d.DeletedUtc > since).ToList();
            }
        }

        public void OnDeletedNoteEWS(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            EwsAddDeletions(email, "note", new[] { guid });
        }

        public void OnDeletedTaskEWS(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            EwsAddDeletions(email, "task", new[] { guid });
        }

        public void OnDeletedAppointmentsEWS(string sessionStr, string email, List<string> guids)
        {
            CheckSession(sessionStr);
            EwsAddDeletions(email, "appointment", guids);
        }

        public void OnDeletedContactsEWS(string sessionStr, string email, List<string> guids)
        {
            CheckSession(sessionStr);
            EwsAddDeletions(email, "contact", guids);
        }

        public List<EWSContactTaskDeletion> GetEWSNoteDeletions(string sessionStr, string email, DateTime syncState)
        {
            CheckSession(sessionStr);
            return EwsGetDeletions(email, "note", syncState);
        }

        public List<EWSContactTaskDeletion> GetEWSAppointmentDeletions(string sessionStr, string email, DateTime syncState)
        {
            CheckSession(sessionStr);
            return EwsGetDeletions(email, "appointment", syncState);
        }

        public List<EWSContactTaskDeletion> GetEWSContactDeletions(string sessionStr, string email, DateTime syncState)
        {
            CheckSession(sessionStr);
            return EwsGetDeletions(email, "contact", syncState);
        }

        public List<EWSContactTaskDeletion> GetEWSTaskDeletions(string sessionStr, string email, DateTime syncState)
        {
            CheckSession(sessionStr);
            return EwsGetDeletions(email, "task", syncState);
        }

        /// <summary>
        /// The user's folders created or deleted after syncState. Each call compares the user's
        /// folder IDs with those of the call before and notes the new ones as Created and the
        /// missing ones as Deleted, at the time of the call; the first call only takes note of
        /// the folders.
        /// </summary>
        public List<EWSFolderModification> GetEWSFolderEvents(string sessionStr, string email, DateTime syncState)
        {
            CheckSession(sessionStr);
            HashSet<string> current = new HashSet<string>(GetAllFolderIds(sessionStr, email));
            DateTime now = DateTime.UtcNow;
            lock (ewsSyncStates)
            {
                EwsSyncState state = EwsGetSyncState(email);
                state.LastSyncUtc = now;
                if (state.KnownFolderIds != null)
                {
                    foreach (string id in current.Where(id => !state.KnownFolderIds.Contains(id)))
                        state.FolderEvents.Add(new KeyValuePair<DateTime, EWSFolderModification>(now, new EWSFolderModification { ModType = EWSModificationType.Created, FolderID = id }));
                    foreach (string id in state.KnownFolderIds.Where(id => !current.Contains(id)))
                        state.FolderEvents.Add(new KeyValuePair<DateTime, EWSFolderModification>(now, new EWSFolderModification { ModType = EWSModificationType.Deleted, FolderID = id }));
                }
                state.KnownFolderIds = current;
                return state.FolderEvents.Where(e => e.Key > syncState).Select(e => e.Value).ToList();
            }
        }

        /// <summary>
        /// Forgets the user's EWS sync: deletions, folder changes, subscriptions and last sync.
        /// </summary>
        public void DeleteEWSSync(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            lock (ewsSyncStates)
                ewsSyncStates.Remove(EwsKey(email));
        }

        /// <summary>
        /// Whether the user has synced over EWS since the service started (or since DeleteEWSSync),
        /// and when last.
        /// </summary>
        public bool CheckExchangeWebServicesSync(string sessionStr, string email, out DateTime ewsLastSync)
        {
            CheckSession(sessionStr);
            ewsLastSync = DateTime.MinValue;
            lock (ewsSyncStates)
            {
                EwsSyncState state;
                if (!ewsSyncStates.TryGetValue(EwsKey(email), out state) || state.LastSyncUtc == DateTime.MinValue)
                    return false;
                ewsLastSync = state.LastSyncUtc;
                return true;
            }
        }

        /// <summary>
        /// A new pull subscription to the folders (by ID); its id. It lapses when not polled for
        /// timeout minutes (EWS allows 1 to 1440).
        /// </summary>
        public string SubscribeEWSEvents(string sessionStr, string email, string[] folderIDs, int eventFlags, int timeout)
        {
            CheckSession(sessionStr);
            GetUser(email);
            string id = Guid.NewGuid().ToString("N");
            lock (ewsSyncStates)
            {
                EwsSyncState state = EwsGetSyncState(email);
                state.LastSyncUtc = DateTime.UtcNow;
                state.Subscriptions[id] = new EwsPullSubscription { FolderIds = folderIDs ?? new string[0], TimeoutMinutes = timeout, LastPollUtc = DateTime.UtcNow };
            }
            return id;
        }

        /// <summary>
        /// The paths of the subscription's folders that still exist; none for an unknown or lapsed
        /// subscription. A poll keeps the subscription alive.
        /// </summary>
        public string[] GetEWSSubscriptionFolders(string sessionStr, string email, string subscriptionID)
        {
            CheckSession(sessionStr);
            string[] ids;
            lock (ewsSyncStates)
            {
                EwsSyncState state = EwsGetSyncState(email);
                EwsPullSubscription subscription;
                if (subscriptionID == null || !state.Subscriptions.TryGetValue(subscriptionID, out subscription))
                    return new string[0];
                DateTime now = DateTime.UtcNow;
                if (subscription.TimeoutMinutes > 0 && subscription.LastPollUtc.AddMinutes(subscription.TimeoutMinutes) < now)
                {
                    state.Subscriptions.Remove(subscriptionID);
                    return new string[0];
                }
                subscription.LastPollUtc = now;
                state.LastSyncUtc = now;
                ids = subscription.FolderIds;
            }
            return ids.Select(id => GetFolderPathFromID(sessionStr, email, id)).Where(path => path != null).ToArray();
        }

        public bool UnsubscribeEWSEvents(string sessionStr, string email, string subscriptionID)
        {
            CheckSession(sessionStr);
            lock (ewsSyncStates)
                return subscriptionID != null && EwsGetSyncState(email).Subscriptions.Remove(subscriptionID);
        }

        /// <summary>
        /// One entry, with its folder's ID, for each message of the user's folders that arrived
        /// after timeSince.
        /// </summary>
        public List<EWSModification> GetModificationEWSMessages(string sessionStr, string email, DateTime timeSince)
        {
            CheckSession(sessionStr);
            long since = timeSince.Kind == DateTimeKind.Local ? timeSince.ToUniversalTime().Ticks : timeSince.Ticks;
            return EwsNewMailEvents(sessionStr, email, since, DateTime.UtcNow.Ticks)
                .Select(e => new EWSModification { FolderID = e.parentFolderId }).ToList();
        }

        /// <summary>
        /// Nothing in the service raises toast notifications (the store has no source of them), so
        /// there are none to hand out.
        /// </summary>
        public List<global::ZallaLio.RemoteInterface.DataClasses.ToastNotification> GetToastNotifications(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<global::ZallaLio.RemoteInterface.DataClasses.ToastNotification>();
        }
    }
}
