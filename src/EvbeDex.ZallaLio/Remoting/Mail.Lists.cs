using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;
using EvbeDex.ZallaLio.MailStore.Calendaring;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using DataClasses = ZallaLio.RemoteInterface.DataClasses;
using GALCache = EvbeDex.ZallaLio.MailStore.GALCache;
using GALUser = EvbeDex.ZallaLio.MailStore.GALUser;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for mailing lists, over the domain's mailing list managers and the
    /// repositories of its mailinglist.db.
    /// </summary>
    public partial class Mail
    {
        private static readonly SpoolManager listsSpoolManager = new SpoolManager();

        #region Mailing List Members

        public MailingList AddMailList(string sessionStr, string domainName, MailingList listToAdd)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            if (!mailman.AddList(domainName, listToAdd))
                throw new Exception("Unable to add the mailing list " + listToAdd.ListAddress);
            return ListsGetManager(domain, listToAdd.ListAddress).List;
        }

        public void DeleteMailListById(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            MailingList list = new MailingListRepository(domain.Path).GetMailingListByID(listId);
            if (list != null)
                domain.DeleteList(list.ListAddress);
        }

        public void DeleteMailListByName(string sessionStr, string domainName, string listname)
        {
            CheckSession(sessionStr);
            GetDomain(domainName).DeleteList(ListsName(listname));
        }

        public List<SubscriberFieldDefinition> GetMailListSubscriberFieldDefinitions(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return new SubscriberFieldDefinitionRepository(GetDomain(domainName).Path).GetFieldsForDomain();
        }

        public SubscriberFieldDefinition GetMailListSubscriberFieldDefinition(string sessionStr, string domainName, int fieldDefinitionId)
        {
            CheckSession(sessionStr);
            return new SubscriberFieldDefinitionRepository(GetDomain(domainName).Path).Load(fieldDefinitionId);
        }

        public void SaveMailListSubscriberFieldDefinition(string sessionStr, string domainName, SubscriberFieldDefinition fieldDefinition)
        {
            CheckSession(sessionStr);
            new SubscriberFieldDefinitionRepository(GetDomain(domainName).Path).Save(fieldDefinition);
        }

        public void DeleteMailListSubscriberFieldDefinition(string sessionStr, string domainName, List<int> idsToDelete)
        {
            CheckSession(sessionStr);
            new SubscriberFieldDefinitionRepository(GetDomain(domainName).Path).DeleteFieldsForDomain(idsToDelete);
        }

        /// <summary>
        /// The subscribers of the list with their fields; an empty list address gives every
        /// subscriber of the domain.
        /// </summary>
        public List<ListSubscriber> GetMailListSubscribers(string sessionStr, string domainName, string listAddress)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            SubscriberRepository repository = new SubscriberRepository(domain.Path);
            if (string.IsNullOrEmpty(listAddress))
                return repository.GetSubscribersWithDetails();
            return ListsGetManager(domain, listAddress).GetSubscribers(ListSubscriberType.Subscriber);
        }

        public List<ListSubscriber> GetMailListDigestSubscribers(string sessionStr, string domainName, string listAddress)
        {
            CheckSession(sessionStr);
            return ListsGetManager(GetDomain(domainName), listAddress).GetSubscribers(ListSubscriberType.Digest);
        }

        public List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, string orderBy, int filterByListId, string listType, int searchBy, string searchString, out long totalItems)
        {
            CheckSession(sessionStr);
            return new SubscriberRepository(GetDomain(domainName).Path).GetSubscribersByPage(pageNumber, numberPerPage, orderBy, filterByListId, searchBy, searchString, listType, out totalItems);
        }

        public List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, string orderBy, int filterByListId, string listType, out long totalItems)
        {
            CheckSession(sessionStr);
            return new SubscriberRepository(GetDomain(domainName).Path).GetSubscribersByPage(pageNumber, numberPerPage, filterByListId, listType, orderBy, out totalItems);
        }

        public void DeleteMailListSubscribers(string sessionStr, string domainName, List<int> toDelete)
        {
            CheckSession(sessionStr);
            new SubscriberRepository(GetDomain(domainName).Path).BulkDelete(toDelete);
        }

        public List<MailingListWithSubscriberCountsDTO> GetMailListsWithSubscriberCounts(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return new MailingListRepository(GetDomain(domainName).Path).GetMailingListsWithSubscriberCounts();
        }

        public ListSubscriber GetMailListSubscriber(string sessionStr, string domainName, int fieldDefinitionId)
        {
            CheckSession(sessionStr);
            // The id is the subscriber's (the remote call names it after the field definitions).
            return new SubscriberRepository(GetDomain(domainName).Path).GetSubscriberWithDetails(fieldDefinitionId);
        }

        /// <summary>
        /// Every list of the domain for its administrators; the lists the user moderates otherwise.
        /// </summary>
        public List<MailingList> GetMailLists(string sessionStr, string domainName, string username, bool isDomainAdmin)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            MailingListRepository repository = new MailingListRepository(domain.Path);
            if (isDomainAdmin)
                return repository.GetAll();
            return repository.GetMailingListsForModerator(username.Split('@')[0] + "@" + domain.name);
        }

        public void ImportMailListSubscribers(string sessionStr, string domainName, List<ListSubscriber> subscribers, string listType, int listId)
        {
            CheckSession(sessionStr);
            new SubscriberRepository(GetDomain(domainName).Path).BulkInsertAndSubscribeToSpecificList(subscribers, listType, listId);
        }

        public void SaveMailListSubscriberWithDetails(string sessionStr, string domainName, ListSubscriber subscriber, ListSubscriberType subscriberType)
        {
            CheckSession(sessionStr);
            new SubscriberRepository(GetDomain(domainName).Path).SaveWithDetails(subscriber, subscriberType);
        }

        public void ClearBounceCountsForSubscriber(string sessionStr, string domainName, int subscriberId)
        {
            CheckSession(sessionStr);
            new SubscriberRepository(GetDomain(domainName).Path).ClearBounceCountsForSubscriber(subscriberId);
        }

        public MailingList GetMailListSettings(string sessionStr, string domainName, string fullListName)
        {
            CheckSession(sessionStr);
            return new MailingListRepository(GetDomain(domainName).Path).GetMailingListByName(ListsName(fullListName));
        }

        public MailingList GetMailListByName(string sessionStr, string domainName, string listname)
        {
            CheckSession(sessionStr);
            return new MailingListRepository(GetDomain(domainName).Path).GetMailingListByName(ListsName(listname));
        }

        public MailingList GetMailListById(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            return new MailingListRepository(GetDomain(domainName).Path).GetMailingListByID(listId);
        }

        public MailingList GetMailListWithSystemMessages(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            return new MailingListRepository(GetDomain(domainName).Path).GetMailingListWithDetails(listId);
        }

        /// <summary>
        /// Saves the list's settings and hands them to the list's manager.
        /// </summary>
        public void SetMailList(string sessionStr, string domainName, MailingList settings)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            MailingListRepository repository = new MailingListRepository(domain.Path);
            MailingList old = repository.GetMailingListByID(settings.ID);
            repository.Save(settings);
            domain.UpdateList(settings, old != null ? old.ListAddress : settings.ListAddress);
        }

        public MailListListingItem[] GetMailListNames(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            List<MailListListingItem> items = new List<MailListListingItem>();
            foreach (MailingListManager manager in GetDomain(domainName).ListMailingLists(""))
                items.Add(new MailListListingItem(manager.List.ListAddress, manager.List.Description, manager.List.ModeratorAddress, manager.List.Disabled));
            return items.ToArray();
        }

        /// <summary>
        /// Replaces the list's subscribers of the type with the given addresses.
        /// </summary>
        public void SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType)
        {
            CheckSession(sessionStr);
            ListsSetSubscribers(ListsGetManager(listAddress), subscribers, listSubscriberType);
        }

        public void AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).AddSubscribers(subscribers, listSubscriberType);
        }

        public void RemoveMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).UnsubscribeSubscribers(subscribers, ListSubscriberType.Subscriber);
        }

        public void SetMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsSetSubscribers(ListsGetManager(listAddress), subscribers, ListSubscriberType.Digest);
        }

        public void AddMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).AddSubscribers(subscribers, ListSubscriberType.Digest);
        }

        public void RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).UnsubscribeSubscribers(subscribers, ListSubscriberType.Digest);
        }

        public void SetMailListWhiteListPosters(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).SetWhiteListPosters(subscribers);
        }

        public void SetMailListKillListPosters(string sessionStr, string listAddress, string[] subscribers)
        {
            CheckSession(sessionStr);
            ListsGetManager(listAddress).SetBlackListPosters(subscribers);
        }

        public void SetMailListFile(string sessionStr, string domainName, int listId, SystemMessage toSave)
        {
            CheckSession(sessionStr);
            toSave.MailingListID = listId;
            ListsGetManager(GetDomain(domainName), listId).SetFileText(toSave);
        }

        public SystemMessage GetMailListFile(string sessionStr, string domainName, int listId, SystemMessageType fileType)
        {
            CheckSession(sessionStr);
            return new SystemMessageRepository(GetDomain(domainName).Path).GetSystemMessage(listId, fileType);
        }

        public SystemMessage GetMailListFileByName(string sessionStr, string domainName, int listId, string messageName)
        {
            CheckSession(sessionStr);
            return new SystemMessageRepository(GetDomain(domainName).Path).LoadByListAndName(listId, messageName);
        }

        public void SetMailListFileByName(string sessionStr, string domainName, int listId, string messageName, string messageSubject, string messageValue)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            new SystemMessageRepository(domain.Path).SaveMessageByName(listId, domain.Path, messageName, messageSubject, messageValue);
        }

        public void ResetMailingListSystemMessages(string sessionStr, string domainName, int listId, List<string> idsToReset)
        {
            CheckSession(sessionStr);
            new SystemMessageRepository(GetDomain(domainName).Path).BulkDelete(listId, idsToReset);
        }

        public List<ListSubscriber> GetMailListSubscribersByListAndType(string sessionStr, string domain, string listType, int listId)
        {
            CheckSession(sessionStr);
            return new SubscriberRepository(GetDomain(domain).Path).GetSubscribersWithDetailsByListTypeAndList(listType, listId);
        }

        public void UnsubscribeSubscribersFromList(string sessionStr, string domainName, List<int> subscriberIds, string listType, int listId)
        {
            CheckSession(sessionStr);
            new SubscriberMailingListRepository(GetDomain(domainName).Path).BulkDeleteMappings(listId, subscriberIds);
        }

        public IEnumerable<ListSubscriber> GetMailListSubscribersFilteredByEmailFragment(string sessionStr, string domainName, string emailFragment, int listId)
        {
            CheckSession(sessionStr);
            return new SubscriberRepository(GetDomain(domainName).Path).GetSubscribersWithDetailsByEmailFragment(emailFragment, listId);
        }

        public void OptInAllSubscribersToList(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            new SubscriberMailingListRepository(GetDomain(domainName).Path).OptInAllUsersForList(listId);
        }

        public List<PosterBlacklistEntry> GetMailListBlackListedUsers(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            return new PosterBlacklistRepository(GetDomain(domainName).Path).GetMailListBlackListedUsers(listId);
        }

        public List<PosterWhitelistEntry> GetMailListWhiteListedUsers(string sessionStr, string domainName, int listId)
        {
            CheckSession(sessionStr);
            return new PosterWhitelistRepository(GetDomain(domainName).Path).GetMailListWhiteListedUsers(listId);
        }

        public List<PosterBlacklistEntry> GetMailListBlackListedUsersByListName(string sessionStr, string domainName, string listAddress)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            return new PosterBlacklistRepository(domain.Path).GetMailListBlackListedUsers(ListsGetManager(domain, listAddress).List.ID);
        }

        public List<PosterWhitelistEntry> GetMailListWhiteListedUsersByListName(string sessionStr, string domainName, string listAddress)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            return new PosterWhitelistRepository(domain.Path).GetMailListWhiteListedUsers(ListsGetManager(domain, listAddress).List.ID);
        }

        public void DeleteMailListBlackListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete)
        {
            CheckSession(sessionStr);
            new PosterBlacklistRepository(GetDomain(domainName).Path).BulkDelete(listId, idsToDelete);
        }

        public void DeleteMailListWhiteListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete)
        {
            CheckSession(sessionStr);
            new PosterWhitelistRepository(GetDomain(domainName).Path).BulkDelete(listId, idsToDelete);
        }

        public PosterBlacklistEntry GetMailListBlacklistEntry(string sessionStr, string domainName, int entryId)
        {
            CheckSession(sessionStr);
            return new PosterBlacklistRepository(GetDomain(domainName).Path).Load(entryId);
        }

        public PosterWhitelistEntry GetMailListWhiteListEntry(string sessionStr, string domainName, int entryId)
        {
            CheckSession(sessionStr);
            return new PosterWhitelistRepository(GetDomain(domainName).Path).Load(entryId);
        }

        public void SaveMailListBlackListEntry(string sessionStr, string domainName, PosterBlacklistEntry entry)
        {
            CheckSession(sessionStr);
            new PosterBlacklistRepository(GetDomain(domainName).Path).Save(entry);
        }

        public void SaveMailListWhiteListEntry(string sessionStr, string domainName, PosterWhitelistEntry entry)
        {
            CheckSession(sessionStr);
            new PosterWhitelistRepository(GetDomain(domainName).Path).Save(entry);
        }

        public void ImportMailListBlacklist(string sessionStr, string domainName, List<PosterBlacklistEntry> blacklist, bool clear)
        {
            CheckSession(sessionStr);
            new PosterBlacklistRepository(GetDomain(domainName).Path).BulkInsert(blacklist, clear);
        }

        public void ImportMailListWhitelist(string sessionStr, string domainName, List<PosterWhitelistEntry> whitelist, bool clear)
        {
            CheckSession(sessionStr);
            new PosterWhitelistRepository(GetDomain(domainName).Path).BulkInsert(whitelist, clear);
        }

        /// <summary>
        /// Confirms a double opt-in subscription (reached from the public list page, no session).
        /// Returns the list's subscribe message.
        /// </summary>
        public string OptInMailingListUser(string domainName, Guid userId, int listId)
        {
            return new SubscriberRepository(GetDomain(domainName).Path).SetOptInForUser(userId, listId);
        }

        /// <summary>
        /// Subscribes the address from the public list page (no session), as the list's subscribe
        /// command does: lists with double opt-in get the confirmation message, others the
        /// subscribe message when the list sends one. listName is list@domain.
        /// </summary>
        public void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName)
        {
            Domain domain;
            MailingListManager manager = ListsGetManager(listName, out domain);
            string listAddress = manager.List.ListAddress + "@" + domain.name;
            if (manager.List.DisableSubscriptions)
                throw new Exception("The mailing list " + listAddress + " does not take subscriptions.");
            if (manager.List.DoubleOptIn)
            {
                List<ListSubscriber> added = manager.AddSubscribers(new[] { emailAddress }, ListSubscriberType.Subscriber);
                SystemMessage message = new DoubleOptInMessageFactory(domain.directory).GetDoubleOptInMessage(domain.name, added.Count > 0 ? added[0] : null, manager.List);
                SpoolMessage.AddMultipartMessageToSpool(listsSpoolManager.NextPath, listAddress, new[] { emailAddress }, string.Format(message.Subject, listAddress), new string[0], string.Format(message.Value, listAddress));
            }
            else
            {
                manager.AddSubscribers(new[] { emailAddress }, ListSubscriberType.Subscriber);
                if (manager.List.SendSubscribeEmail)
                {
                    SystemMessage message = manager.GetFileText(SystemMessageType.SubscribeMessage);
                    SpoolMessage.AddMultipartMessageToSpool(listsSpoolManager.NextPath, listAddress, new[] { emailAddress }, string.Format(message.Subject, listAddress), new string[0], message.Value);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the address from the list and its digest (public list page, no session).
        /// listName is list@domain.
        /// </summary>
        public void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName)
        {
            Domain domain;
            MailingListManager manager = ListsGetManager(listName, out domain);
            manager.UnsubscribeSubscribers(new[] { emailAddress }, ListSubscriberType.Subscriber);
            manager.UnsubscribeSubscribers(new[] { emailAddress }, ListSubscriberType.Digest);
            if (manager.List.SendUnsubscribeEmail)
            {
                string listAddress = manager.List.ListAddress + "@" + domain.name;
                SystemMessage message = manager.GetFileText(SystemMessageType.UnsubscribeEmail);
                SpoolMessage.AddMultipartMessageToSpool(listsSpoolManager.NextPath, listAddress, new[] { emailAddress }, string.Format(message.Subject, listAddress), new string[0], message.Value);
            }
        }

        /// <summary>
        /// The message and subject with the subscriber's #Field# values filled in, as list
        /// delivery fills them.
        /// </summary>
        public string GetMailListParsedMessage(string sessionStr, string domainName, string unparsedSubject, string unparsedMessage, int subscriberId, out string parsedSubject)
        {
            CheckSession(sessionStr);
            ListSubscriber subscriber = new SubscriberRepository(GetDomain(domainName).Path).GetSubscriberWithDetails(subscriberId);
            RelayServer.MailingList.MailingListVariableParser parser = new RelayServer.MailingList.MailingListVariableParser(subscriber);
            parsedSubject = parser.ParseSubject(unparsedSubject);
            return parser.ParseOutCustomFields(unparsedMessage);
        }

        public void DeleteMailListMessageTemplates(string sessionStr, string domainName, string owner, List<int> idsToDelete)
        {
            CheckSession(sessionStr);
            new MessageTemplateRepository(GetDomain(domainName).Path).BulkDelete(idsToDelete);
        }

        public List<MessageTemplate> GetMessageTemplatesForUser(string sessionStr, string domainName, string ownerUsername)
        {
            CheckSession(sessionStr);
            return new MessageTemplateRepository(GetDomain(domainName).Path).GetAllForUser(ownerUsername);
        }

        public MessageTemplate GetMessageTemplateForList(string sessionStr, string domainName, int templateId)
        {
            CheckSession(sessionStr);
            return new MessageTemplateRepository(GetDomain(domainName).Path).Load(templateId);
        }

        public void SaveMailListTemplate(string sessionStr, string domainName, MessageTemplate toSave)
        {
            CheckSession(sessionStr);
            new MessageTemplateRepository(GetDomain(domainName).Path).Save(toSave);
        }

        public List<MessageTemplate> GetAllMessageTemplates(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return new MessageTemplateRepository(GetDomain(domainName).Path).GetAll();
        }

        #endregion

        #region AddressBook Functions

        /// <summary>
        /// The SharePoint list links of a list guid; the store keeps them per list guid in the
        /// domain of the address.
        /// </summary>
        public global::ZallaLio.Config.StsMapConfig GetStsLinks(string session, string email, string listGuid)
        {
            return GetDomainStsLinks(session, email.Split('@')[1], listGuid);
        }

        public void UpdateStsMap(string session, string email, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete)
        {
            UpdateDomainStsMap(session, email.Split('@')[1], listGuid, linksToUpdate, linksToDelete);
        }

        public void DeleteStsMap(string session, string email, string listGuid)
        {
            CheckSession(session);
            GetDomain(email.Split('@')[1]).DeleteStsMap(listGuid);
        }

        public global::ZallaLio.Config.StsMapConfig GetDomainStsLinks(string session, string domainName, string listGuid)
        {
            CheckSession(session);
            StsMapping map;
            GetDomain(domainName).TryGetStsMap(listGuid, out map);
            global::ZallaLio.Config.StsMapConfig config = new global::ZallaLio.Config.StsMapConfig();
            config.links.AddRange(map.Links);
            config.nextId = map.NextId;
            return config;
        }

        public void UpdateDomainStsMap(string session, string domainName, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete)
        {
            CheckSession(session);
            GetDomain(domainName).UpdateStsMap(listGuid, linksToUpdate, linksToDelete);
        }

        /// <summary>
        /// The domain's global address list.
        /// </summary>
        public DataClasses.GALCache GetGAL(string session, string domain)
        {
            CheckSession(session);
            DataClasses.GALCache result = new DataClasses.GALCache();
            foreach (GALUser user in GetDomain(domain).GetGAL().UserList)
            {
                DataClasses.GALUser item = new DataClasses.GALUser();
                item.FullName = user.FullName;
                item.DisplayAs = user.DisplayAs;
                item.guid = user.guid;
                item.email = user.email;
                item.HideFromLdap = user.HideFromLdap;
                result.RawUserList.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Replaces the domain's global address list and saves it.
        /// </summary>
        public void SetGAL(string session, string domain, DataClasses.GALCache dcgc)
        {
            CheckSession(session);
            GALCache gal = GetDomain(domain).GetGAL();
            List<GALUser> users = new List<GALUser>();
            foreach (DataClasses.GALUser item in dcgc.RawUserList)
            {
                GALUser user = new GALUser();
                user.FullName = item.FullName;
                user.DisplayAs = item.DisplayAs;
                user.guid = item.guid;
                user.email = item.email;
                user.HideFromLdap = item.HideFromLdap;
                users.Add(user);
            }
            gal.UserList = users;
            gal.Save();
        }

        #endregion

        #region Calendars, Tasks

        /// <summary>
        /// The events of the user's named calendar (an empty name is the default calendar).
        /// </summary>
        public global::ZallaLio.Config.Calendaring.CalendarData GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName)
        {
            CheckSession(sessionStr);
            return ListsCalendarToData(ListsGetUser(domainName, userName).GetCalendarEventList(ListsCalendarName(calendarName)));
        }

        /// <summary>
        /// The stored name of a user's calendar: the web pages name the default calendar "", "default" or
        /// "Calendar_" (its share id).
        /// </summary>
        private static string ListsCalendarName(string calendarName)
        {
            return calendarName == "default" || calendarName == "Calendar_" ? "" : calendarName;
        }

        /// <summary>
        /// The stored calendar's name, events and reminders (a user's calendar or a domain resource's).
        /// </summary>
        private static global::ZallaLio.Config.Calendaring.CalendarData ListsCalendarToData(MailStore.Calendaring.CalendarData stored)
        {
            global::ZallaLio.Config.Calendaring.CalendarData data = new global::ZallaLio.Config.Calendaring.CalendarData();
            data.Name = stored.Name;
            data.LastReminderCheck = stored.LastReminderCheck;
            data.Events = stored.Events;
            data.ActiveReminders = stored.ActiveReminders;
            return data;
        }

        /// <summary>
        /// Replaces the events and reminders of the user's named calendar; its shares stay.
        /// </summary>
        public void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, global::ZallaLio.Config.Calendaring.CalendarData data)
        {
            CheckSession(sessionStr);
            MailStore.Calendaring.CalendarData stored = ListsGetUser(domainName, userName).GetCalendarEventList(ListsCalendarName(calendarName));
            stored.LastReminderCheck = data.LastReminderCheck;
            stored.Events = data.Events;
            stored.ActiveReminders = data.ActiveReminders;
            stored.Save();
            ListsMarkReminders(domainName, userName);
        }

        public TaskData GetTasks(string sessionStr, string domainName, string userName, string taskName)
        {
            CheckSession(sessionStr);
            return ListsGetUser(domainName, userName).GetTaskList(taskName);
        }

        /// <summary>
        /// Replaces the tasks and reminders of the user's named task list; its shares stay.
        /// </summary>
        public void UpdateTasks(string sessionStr, string domainName, string userName, string taskName, TaskData data)
        {
            CheckSession(sessionStr);
            TaskData stored = ListsGetUser(domainName, userName).GetTaskList(taskName);
            stored.LastReminderCheck = data.LastReminderCheck;
            stored.Events = data.Events;
            stored.ActiveReminders = data.ActiveReminders;
            stored.Save();
            ListsMarkReminders(domainName, userName);
        }

        /// <summary>
        /// Marks the user for the service's reminder run (every 15 minutes), which visits only the users of the
        /// domain's mailbox list marked as having reminders; the user's mailbox size puts him on that list.
        /// </summary>
        private static void ListsMarkReminders(string domainName, string userName)
        {
            Domain domain = GetDomain(domainName);
            MailboxManager mailbox;
            if (mailman.GetMailboxManager(userName + "@" + domainName, out mailbox))
                domain.UpdateMailboxManagerSize(userName, mailbox.Size);
            domain.SetUsersReminders(userName.ToLowerInvariant(), true);
        }

        public void UpdateCalendarLookupData(global::ZallaLio.Config.Calendaring.CalendarLookupData cld)
        {
            mailman.CalendarLookup.Update(cld);
            mailman.CalendarLookup.Save();
        }

        public void AddCalendarLookupData(string sessionStr, global::ZallaLio.Config.Calendaring.CalendarLookupData cld)
        {
            CheckSession(sessionStr);
            mailman.CalendarLookup.Add(cld);
            mailman.CalendarLookup.Save();
        }

        /// <summary>
        /// The lookup of a published or synchronised calendar by its guid (no session: the guid is
        /// the caller's key); null when there is none.
        /// </summary>
        public global::ZallaLio.Config.Calendaring.CalendarLookupData GetCalendarLookupData(string lookupGuid)
        {
            return mailman.CalendarLookup.Get(lookupGuid);
        }

        public global::ZallaLio.Config.Calendaring.CalendarLookupData[] GetCalendarLookupDataByUser(string sessionStr, string emailAddress)
        {
            CheckSession(sessionStr);
            return mailman.CalendarLookup.CalendarLookupDataList.Where(c => string.Equals(c.userName, emailAddress, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        #endregion

        private static User ListsGetUser(string domainName, string userName)
        {
            User user;
            if (!GetDomain(domainName).GetUser(userName, out user))
                throw new ArgumentException("User not found: " + userName + "@" + domainName);
            return user;
        }

        /// <summary>
        /// The list part of a list address (list@domain gives list).
        /// </summary>
        private static string ListsName(string listAddress)
        {
            return listAddress.Split('@')[0];
        }

        private static MailingListManager ListsGetManager(Domain domain, string listAddress)
        {
            MailingListManager manager;
            if (!domain.GetList(ListsName(listAddress), out manager))
                throw new ArgumentException("Mailing list not found: " + listAddress);
            return manager;
        }

        private static MailingListManager ListsGetManager(Domain domain, int listId)
        {
            foreach (MailingListManager manager in domain.ListDict.Values)
                if (manager.List.ID == listId)
                    return manager;
            throw new ArgumentException("Mailing list not found: " + listId);
        }

        /// <summary>
        /// The manager of a list given as list@domain.
        /// </summary>
        private static MailingListManager ListsGetManager(string listAddress, out Domain domain)
        {
            string[] parts = listAddress.Split('@');
            domain = GetDomain(parts[parts.Length - 1]);
            return ListsGetManager(domain, parts[0]);
        }

        private static MailingListManager ListsGetManager(string listAddress)
        {
            Domain domain;
            return ListsGetManager(listAddress, out domain);
        }

        private static void ListsSetSubscribers(MailingListManager manager, string[] subscribers, ListSubscriberType listSubscriberType)
        {
            string[] current = manager.GetSubscribers(listSubscriberType).Select(s => s.EmailAddress).ToArray();
            manager.UnsubscribeSubscribers(current, listSubscriberType);
            manager.SetSubscribers(subscribers, listSubscriberType);
        }
    }
}
