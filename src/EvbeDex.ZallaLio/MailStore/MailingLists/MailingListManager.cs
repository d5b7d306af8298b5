using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;
using System.Data;
using ZallaLio.Config.MailingLists;


namespace EvbeDex.ZallaLio.MailStore.MailingLists

{
    public class MailingListManager
    {
        #region Private Members

        private readonly MailingListRepository _mailingListRepository;
        private readonly SystemMessageRepository _systemMessageRepository;
        private readonly SubscriberRepository _subscriberRepository;
        private readonly PosterBlacklistRepository _posterBlacklistRepository;
        private readonly PosterWhitelistRepository _posterWhitelistRepository;
        private readonly BounceLogRepository _bounceLogRepository;
        private readonly SubscriberMailingListRepository _subscriberMailingListRepository;
        private readonly MessageLogRepository _messageLogRepository;

        #endregion

        #region Public Properties

        public ThrottleWatcher throttleWatcher_MessagesOut;
        public ThrottleWatcher throttleWatcher_BandwidthOut;
        /// <summary>
        /// The mailing list object that this manager manages.
        /// </summary>
        public MailingList List { get; private set; }

        /// <summary>
        /// The directory where the list is stored.
        /// </summary>
        public string ListDirectory { get; set; }

        protected Domain Domain { get; set; }

        #endregion

        #region Private Methods

         private MailingListManager(MailingListRepository mailingListRepository, SystemMessageRepository systemMessageRepository,
                                    SubscriberRepository subscriberRepository, PosterBlacklistRepository posterBlacklistRepository,
                                    PosterWhitelistRepository posterWhitelistRepository, BounceLogRepository bounceLogRepository,
                                    SubscriberMailingListRepository subscriberMailingListRepository, MessageLogRepository messageLogRepository)
        {
            _mailingListRepository = mailingListRepository;
            _systemMessageRepository = systemMessageRepository;
            _subscriberRepository = subscriberRepository;
            _posterWhitelistRepository = posterWhitelistRepository;
            _posterBlacklistRepository = posterBlacklistRepository;
            _bounceLogRepository = bounceLogRepository;
            _subscriberMailingListRepository = subscriberMailingListRepository;
            _messageLogRepository = messageLogRepository;
            throttleWatcher_BandwidthOut = new ThrottleWatcher();
            throttleWatcher_MessagesOut = new ThrottleWatcher();
        }

        private MailingListManager(string domainPath, MailingList list, Domain domain)
            : this(new MailingListRepository(domainPath), new SystemMessageRepository(domainPath), new SubscriberRepository(domainPath),
                   new PosterBlacklistRepository(domainPath), new PosterWhitelistRepository(domainPath), new BounceLogRepository(domainPath),
                   new SubscriberMailingListRepository(domainPath), new MessageLogRepository(domainPath))
        {
            Domain = domain;
            List = list;
            ListDirectory = GetListDirectory(domainPath, list.ListAddress);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// General constructor.
        /// </summary>
        /// <param name="domainPath">The directory containing the mail lists (usually [UserPath]\Domains\[Domain])</param>
        /// <param name="listId">The ID of the list</param>
        /// <param name="domain">the domain this list belongs to</param>
        public MailingListManager(string domainPath, int listId, Domain domain)
            : this(new MailingListRepository(domainPath), new SystemMessageRepository(domainPath), new SubscriberRepository(domainPath),
                   new PosterBlacklistRepository(domainPath), new PosterWhitelistRepository(domainPath), new BounceLogRepository(domainPath),
                   new SubscriberMailingListRepository(domainPath), new MessageLogRepository(domainPath))
        {
            Domain = domain;
            List = _mailingListRepository.Load(listId);
            ListDirectory = GetListDirectory(domainPath, List.ListAddress);
        }

        /// <summary>
        /// General constructor.
        /// </summary>
        /// <param name="domainPath">The directory containing the mail lists (usually [UserPath]\Domains\[Domain])</param>
        /// <param name="listName">The name of the list</param>
        /// <param name="domain">the domain this list belongs to</param>
        public MailingListManager(string domainPath, string listName, Domain domain)
            : this(new MailingListRepository(domainPath), new SystemMessageRepository(domainPath), new SubscriberRepository(domainPath), new PosterBlacklistRepository(domainPath),
                   new PosterWhitelistRepository(domainPath), new BounceLogRepository(domainPath), new SubscriberMailingListRepository(domainPath), new MessageLogRepository(domainPath))
        {
            Domain = domain;
            List = _mailingListRepository.GetMailingListByName(listName);
            // The directory comes from the given name, while the id-based constructor uses the
            // stored ListAddress.
            ListDirectory = GetListDirectory(domainPath, listName);
        }

        public string GetListDirectory(string domainPath, string listName)
        {
            string path = Path.Combine(domainPath, "Lists");
            path = Path.Combine(path, listName);
            return path;
        }

        /// <summary>
        /// Gets the hash key of the list
        /// </summary>
        public string GetHashKey()
        {
            // Keys are trimmed and upper-cased, so " News " and "news" share the key "NEWS".
            return List.ListAddress.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Gets the hash key for a list name
        /// </summary>
        public static string GetHashKey(string listName)
        {
            return listName.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Create the mailing list with the necessary directories
        /// </summary>
        public static bool CreateList(Domain domain, string domainDirectory, string listDirectory, string listAddress, string domainName, MailingList list, out MailingListManager newList)
        {
            newList = null;
            try
            {
                // Create the list directory
                if (!Directory.Exists(listDirectory))
                    Directory.CreateDirectory(listDirectory);

                // Create the mailboxes
                string listMailbox = string.Format("{0}@{1}", list.ListAddress, domainName);
                var listMailboxManager = new MailboxManager(listMailbox, listDirectory);
                // The mailbox store is rebuilt before the three list mailboxes are created, and
                // saved once at the end.
                listMailboxManager.Rebuild();
                listMailboxManager.CreateMailbox("Inbox");
                listMailboxManager.CreateMailbox("Digest");
                listMailboxManager.CreateMailbox("Previously Sent Messages");
                listMailboxManager.Save();

                // Set the email notify address to point to the domain
                if (!list.ModeratorAddress.ContainsInvariant("@"))
                    list.ModeratorAddress = list.ModeratorAddress + "@" + domainName;

                // Create the list in the sqlite repo
                var repo = new MailingListRepository(domainDirectory);
                // The repository assigns the list ID. It must be set before the manager is built,
                // since subscriber, message and log records are keyed by List.ID.
                list.ID = repo.Save(list);

                // Create the newList manager.
                newList = new MailingListManager(domainDirectory, list, domain);
            }
            catch
            {

                // Any failure returns false with newList null. Directories and mailboxes already
                // created are left in place.
                return false;
            }

            return true;

        }

        /// <summary>
        /// Gets the mailing list's email subscribers list
        /// </summary>
        public List<ListSubscriber> GetSubscribers(ListSubscriberType listSubscriberType)
        {
            return _subscriberRepository.GetSubscribersSubscribedToList(List.ID, listSubscriberType);
        }

        /// <summary>
        /// Gets the mailing list's email subscribers list
        /// </summary>
        public List<ListSubscriber> GetSubscribers()
        {
            return _subscriberRepository.GetSubscribersSubscribedToList(List.ID);
        }

        /// <summary>
        /// Gets a formatted ReplyTo address from the message.
        /// </summary>
        public string GetMessageReplyToAddress(string sender)
        {
            // Any value other than the two keywords is used verbatim as the reply-to address.
            switch (List.ListReplyToAddress)
            {
                case "LISTADDRESS":
                    // The domain is taken from Domain.name, not from a domainName argument.
                    return List.ListAddress + "@" + Domain.name;
                case "POSTERADDRESS":
                    return sender;
            }

            return List.ListReplyToAddress;
        }

        /// <summary>
        /// Gets a formatted To address for the message.
        /// </summary>
        /// <param name="addressee">Use this address instead of the mailing list addresst</param>
        public string GetMessageToAddress(string addressee, string originalHeader)
        {
            string toAddressType = List.ListToAddress;
            // The original header is parsed even when the result is not used.
            var oldTo = EmailParser.GetEmailAddressesFromString(originalHeader);

            // This check is case-sensitive, unlike the LISTADDRESS and DEFAULT checks, which use
            // EqualsInvariant.
            if (toAddressType.Equals("SUBSCRIBERADDRESS"))
                return addressee;

            if (toAddressType.EqualsInvariant("LISTADDRESS"))
                return List.ListAddress + "@" + Domain.name;

            var newTo = new StringBuilder();

            // Both branches produce the same output, so any value not handled above copies the
            // original addresses. Each address is followed by "; ", so "a@x, b@y" becomes "a@x;
            // b@y; " with a trailing separator. An empty original header gives an empty string.
            foreach (var eml in oldTo)
            {
                if (toAddressType.EqualsInvariant("DEFAULT"))
                    newTo.AppendFormat("{0}; ", eml.Format);
                else
                    newTo.AppendFormat("{0}; ", eml.Format);
            }

            return newTo.ToString();
        }

        /// <summary>
        /// Gets a formatted From address for the message.
        /// </summary>
        public string GetMessageFromAddress(string sender)
        {
            // Any value other than the two keywords is used verbatim as the from address.
            switch (List.ListFromAddress)
            {
                case "LISTADDRESS":
                    return List.ListAddress + "@" + Domain.name;
                case "POSTERADDRESS":
                    return sender;
            }

            return List.ListFromAddress;
        }

        /// <summary>
        /// Adds the subscribers to the list
        /// </summary>
        public void SetSubscribers(string[] subscribers, ListSubscriberType listSubscriberType)
        {
            // Unlike AddSubscribers, no bounce address is set here, so bounces cannot be traced to
            // these subscribers.
            var subData = new List<ListSubscriber>();
            var ids = new List<SubscriberListMapping>();

            // Convert the string subs to list subs
            foreach (string sub in subscribers)
                subData.Add(new ListSubscriber(sub));

            // Save the list subs and get the new ids for mapping
            var subIds = _subscriberRepository.BulkInsert(subData);

            // Create the mappings
            foreach (var subId in subIds)
                ids.Add(new SubscriberListMapping { ListID = List.ID, SubscriberID = subId, SubscriberType = listSubscriberType });

            // Map the subscribers to the list
            _subscriberRepository.MapSubscribersToLists(ids);
        }

        /// <summary>
        /// Adds the subscribers to the list with generated bounce addresses
        /// </summary>
        public List<ListSubscriber> AddSubscribers(string[] subscribers, ListSubscriberType listSubscriberType)
        {
            var subData = new List<ListSubscriber>();
            var ids = new List<SubscriberListMapping>();

            // Convert the string subs to list subs
            foreach (string sub in subscribers)
                subData.Add(new ListSubscriber(sub) { BounceAddress = BounceAddressGenerator.Generate() } );

            // Save the list subs and get the new ids for mapping
            var subIds = _subscriberRepository.BulkInsert(subData);

            // Create the mappings
            foreach (var subId in subIds)
                ids.Add(new SubscriberListMapping { ListID = List.ID, SubscriberID = subId, SubscriberType = listSubscriberType });

            // Map the subscribers to the list
            _subscriberRepository.MapSubscribersToLists(ids);

            return subData;
        }

        /// <summary>
        /// Saves the system message, replacing an existing one of the same name for the list
        /// </summary>
        public void SetFileText(SystemMessage toSave)
        {
            var currentMessage = _systemMessageRepository.LoadByListAndName(toSave.MailingListID, toSave.Name);

            // Reusing the existing ID makes the save replace the stored message of this name for
            // the list, not add a second one.
            if (currentMessage != null)
                toSave.ID = currentMessage.ID;

            _systemMessageRepository.Save(toSave);
        }

        /// <summary>
        /// Gets the system message of the given type for the list
        /// </summary>
        public SystemMessage GetFileText(SystemMessageType type)
        {
            return _systemMessageRepository.GetSystemMessage(List.ID, type);
        }

        /// <summary>
        /// Determines if the address may post to the list.
        /// </summary>
        public bool CanPost(string fromAddress)
        {
            // The moderator may always post, even if blacklisted. The sender is trimmed,
            // lowercased and stripped to a bare address before comparing. The moderator address is
            // only trimmed and lowercased.
            if (Parser.StripAddress(fromAddress.Trim().ToLowerInvariant()) == List.ModeratorAddress.Trim().ToLowerInvariant())
                return true;
            // The blacklist is checked before Anyone, so blacklisted addresses are refused
            // even on open lists.
            if (_posterBlacklistRepository.IsBlacklisted(List.ID, fromAddress))
                return false;
            if (List.PostingPermissions == MailingListPostingPermissions.Anyone)
                return true;
            // The whitelist is only consulted when EnablePosterList is set. It takes precedence
            // over the BlackList permission and the subscriber check.
            if (List.EnablePosterList && _posterWhitelistRepository.IsWhitelisted(List.ID, fromAddress))
                return true;
            // Under BlackList permission, any address not let in above is refused, including
            // subscribers.
            if (List.PostingPermissions == MailingListPostingPermissions.BlackList)
                return false;
            // All remaining permission modes fall back to allowing subscribers only.
            if(IsSubscriber(fromAddress))
                return true;

            return false;
        }

        public void FeedSubscribers(Action<ListSubscriber, ThrottleWatcher, ThrottleWatcher> spoolMethod, uint storedUid)
        {
            var messageLogsToSave = new List<MessageLog>();
            var subscribers = _subscriberRepository.GetSubscribersSubscribedToList(List.ID);

            // Each subscriber is spooled before its log entry is built. If spoolMethod throws,
            // nothing is logged for this feed, including subscribers already spooled.
            foreach (var sub in subscribers)
            {
                // Both throttle watchers are shared across the whole feed and across later calls
                // on this manager. Their counts build up over subscribers.
                spoolMethod(sub, throttleWatcher_MessagesOut, throttleWatcher_BandwidthOut);
                messageLogsToSave.Add(new MessageLog
                    {
                        MailingListID = List.ID,
                        MessageUID = storedUid,
                        SentAt = DateTime.UtcNow,
                        SubscriberID = sub.ID
                    });
            }

            // All message logs are written in one batch after every subscriber has been spooled.
            _messageLogRepository.BulkInsert(messageLogsToSave);
        }
            
        public int FeedDigestSubscribers(Action<ListSubscriber, MailingList, string> spoolAction, string domainName)
        {
            var subscribers = _subscriberRepository.GetSubscribersSubscribedToList(List.ID, ListSubscriberType.Digest);

            foreach(var sub in subscribers)
                spoolAction(sub, List, domainName);

            // Returns the number of digest subscribers spooled. Zero means no digest subscribers
            // exist for the list.
            return subscribers.Count;
        }

        /// <summary>
        /// Determines if an address is subscribed to the mailing list.
        /// </summary>
        public bool IsSubscriber(string address)
        {
            return _subscriberRepository.IsAddressSubscribedToList(List.ID, address);
        }

        /// <summary>
        /// Delete's the mailing list
        /// </summary>
        public void DeleteMailingListByName(string name)
        {
            _mailingListRepository.DeleteListByName(name);
        }

        /// <summary>
        /// Unsubscribes the addresses from the list.
        /// </summary>
        public void UnsubscribeSubscribers(string[] subscribers, ListSubscriberType listSubscriberType)
        {
            _subscriberRepository.RemoveSubscribersFromList(List.ID, subscribers, listSubscriberType);
        }

        /// <summary>
        /// Logs a bounce and exectues any disable processing for the subscriber.
        /// </summary>
        /// <param name="bounceAddressIdentifier">The bounce address of the message that was returned as DSN.</param>
        /// <param name="domain">The domain that owns the mailing list.</param>
        public void IncrementBounce(Guid bounceAddressIdentifier, Domain domain)
        {
            // The "N" format gives 32 hex digits without hyphens. Stored bounce addresses must use
            // the same form to match.
            var targetBounceAddress = bounceAddressIdentifier.ToString("N");
            var subscriberId = 0;

            //Increment bounce count
            subscriberId = _subscriberRepository.IncrementBounceCountByBounceAddress(targetBounceAddress);

            //Log the bounce event
            var bounceToLog = new BounceLogEntry
                                  {
                                      BounceTime = DateTime.Now,
                                      SubscriberID = subscriberId
                                  };

            _bounceLogRepository.Save(bounceToLog);

            //Handle an 'auto disable' policy if needed.
            if (domain.settings.DisableMailingListDeliveryEnabled)
            {
                // The subscriber is looked up again after the increment, so BounceCount already
                // includes this bounce.
                var subscriber = _subscriberRepository.GetSubscriberByBounceAddress(targetBounceAddress);

                // Reaching the threshold deletes the subscriber record, not only a flag. With a
                // threshold of 3, the third bounce removes the subscriber.
                if (subscriber.BounceCount >= domain.settings.DisableMailingListDeliveryAfterXBounces)
                    _subscriberRepository.Delete(subscriber);
            }
        }

        /// <summary>
        /// Updates the current MailingList instance without saving any changes to the current backing store.
        /// </summary>
        /// <param name="list">The list to apply the changes from.</param>
        public void UpdateList(MailingList list)
        {
            // Only the in-memory List is replaced. Later calls such as UpdateDigestNextSendDate
            // persist it.
            List = list;
        }

        /// <summary>
        /// Adds an email subscriber and subscribes it to the mailing list.
        /// </summary>
        /// <param name="emailAddress">Email address to add.</param>
        public ListSubscriber AddSubscriberWithOptInCheck(string emailAddress)
        {
            var email = new ListSubscriber(emailAddress);
            var newId = _subscriberRepository.BulkInsert(new List<ListSubscriber> {email});
            // BulkInsert is expected to return one ID for the single subscriber. First() throws if
            // none is returned.
            var userId = newId.First();
            email.ID = userId;

            // The subscriber is linked to this list only, as a plain subscriber.
            _subscriberMailingListRepository.UpdateMailingListsForUser(userId, new List<MailingList> { List },
                                                                       ListSubscriberType.Subscriber);

            return email;
        }

        /// <summary>
        /// Calculates the next send date of the mailing lists based on it's digest settings
        /// </summary>
        public void UpdateDigestNextSendDate()
        {
            switch (List.DigestSendTriggerType)
            {
                case MailingListDigestSendTriggerType.Daily:
                    // Dates are counted from now, not from the previous send date, so a late send
                    // shifts the whole schedule.
                    List.DigestNextSendDate = DateTime.Now + 1.Days();
                    break;
                case MailingListDigestSendTriggerType.Weekly:
                    List.DigestNextSendDate = DateTime.Now + 7.Days();
                    break;
                case MailingListDigestSendTriggerType.Biweekly:
                    List.DigestNextSendDate = DateTime.Now + 14.Days();
                    break;
                case MailingListDigestSendTriggerType.Monthly:
                    // AddMonths clamps to month end, so Jan 31 becomes Feb 28 or 29.
                    List.DigestNextSendDate = DateTime.Now.AddMonths(1);
                    break;
            }

            _mailingListRepository.Save(List);
        }

        public bool CheckDigestTrigger(long currentSize)
        {
            if (List.EnableDigest)
                return (currentSize > List.DigestSendTriggerSize && List.DigestSendTriggerType == MailingListDigestSendTriggerType.SizeExceeds) || List.DigestNextSendDate < DateTime.Now &&
                    List.DigestSendTriggerType != MailingListDigestSendTriggerType.Manual;

            return false;
        }

        public void SetBlackListPosters(string[] subscribers)
        {
            // The true flag is passed to both bulk inserts, and its meaning is defined by the
            // repositories.
            _posterBlacklistRepository.BulkInsert(subscribers.Select(sub => new PosterBlacklistEntry { EmailAddress = sub, MailingListID = List.ID }).ToList(), true);
        }


        public void SetWhiteListPosters(string[] subscribers)
        {
            _posterWhitelistRepository.BulkInsert(subscribers.Select(sub => new PosterWhitelistEntry { EmailAddress = sub, MailingListID = List.ID }).ToList(), true);
        }
        #endregion
    }
}
