using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using EWS;

namespace RenbeRix.EWS
{
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions   // SyncFolderItems
    {
        /// <summary>
        /// The changes of a folder since the client's SyncState: items new to the client (Create),
        /// changed (Update; for mail only the read flag changes, as ReadFlagChange) and gone
        /// (Delete). The SyncState is the list of the items the client holds with their version
        /// (base64), so an empty one gives every item as created. At most MaxChangesReturned
        /// changes go out; the rest follow on the next call (IncludesLastItemInRange false).
        /// </summary>
        public SyncFolderItemsResponseType SyncFolderItems(SyncFolderItemsType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }

            ExchangeHelpers.AddLog(user, request);

            SyncFolderItemsResponseMessageType responseMessage;
            try
            {
                ItemResponseShapeType shape = request.ItemShape ?? new ItemResponseShapeType { BaseShape = DefaultShapeNamesType.IdOnly };
                _incMime = shape.IncludeMimeContentSpecified && shape.IncludeMimeContent;

                string folderPath = SyncFolderPath(user, request.SyncFolderId == null ? null : request.SyncFolderId.Item);
                if (folderPath == null)
                {
                    responseMessage = new SyncFolderItemsResponseMessageType
                    {
                        ResponseClass = ResponseClassType.Error,
                        ResponseCode = ResponseCodeType.ErrorFolderNotFound,
                        ResponseCodeSpecified = true,
                        MessageText = "The specified object was not found in the store."
                    };
                }
                else
                {
                    responseMessage = SyncFolder(user, folderPath, shape, request.SyncState, request.MaxChangesReturned,
                        request.Ignore == null ? new HashSet<string>() : new HashSet<string>(request.Ignore.Select(i => i.Id)));
                }
            }
            catch (Exception ex)
            {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                responseMessage = new SyncFolderItemsResponseMessageType
                {
                    ResponseClass = ResponseClassType.Error,
                    ResponseCode = ResponseCodeType.ErrorInvalidRequest,
                    ResponseCodeSpecified = true,
                    MessageText = "The request could not be processed."
                };
            }

            var response = new SyncFolderItemsResponseType
            {
                ResponseMessages = new ArrayOfResponseMessagesType
                {
                    Items = new ResponseMessageType[] { responseMessage },
                    ItemsElementName = new[] { ItemsChoiceType4.SyncFolderItemsResponseMessage }
                }
            };
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// The folder path of a SyncFolderId: a folder ID is looked up; a distinguished folder
        /// is the user's own store or mail folder of that name. Null when unknown.
        /// </summary>
        private static string SyncFolderPath(UserData user, BaseFolderIdType folderId)
        {
            if (folderId is FolderIdType)
                return RemoteWrapper.GetFolderPathFromID(user, ((FolderIdType)folderId).Id);
            var distinguished = folderId as DistinguishedFolderIdType;
            if (distinguished == null)
                return null;
            switch (distinguished.Id)
            {
                case DistinguishedFolderIdNameType.calendar: return "calendar*";
                case DistinguishedFolderIdNameType.contacts: return "contacts*";
                case DistinguishedFolderIdNameType.tasks: return "tasks*";
                case DistinguishedFolderIdNameType.notes: return "notes*";
                case DistinguishedFolderIdNameType.inbox: return "Inbox";
                case DistinguishedFolderIdNameType.drafts: return "Drafts";
                case DistinguishedFolderIdNameType.deleteditems: return "Deleted Items";
                case DistinguishedFolderIdNameType.sentitems: return "Sent Items";
                case DistinguishedFolderIdNameType.junkemail: return "Junk E-Mail";
            }
            return null;
        }

        /// <summary>
        /// One item of a synced folder: its id in the store, its version and how to build it.
        /// </summary>
        private class SyncItem
        {
            public string Id;
            public string Version;
            public Func<ItemType> Build;
        }

        private SyncFolderItemsResponseMessageType SyncFolder(UserData user, string folderPath, ItemResponseShapeType shape, string syncState, int maxChanges, HashSet<string> ignoredIds)
        {
            string ownerEmail;
            string ownerPath = SplitOwnerPath(user, folderPath, out ownerEmail);
            UserData owner = ownerEmail.EqualsInvariant(user.EmailAddress) ? null : RemoteWrapper.GetUser(user, ownerEmail);
            UserData storeUser = owner ?? user;
            bool isMail = !ownerPath.Contains('*');

            List<SyncItem> items = GetSyncItems(user, storeUser, owner, folderPath, ownerPath, shape);
            Dictionary<string, string> known = ParseSyncState(syncState);
            // The folder's id is looked up once, on the first mail item that needs it.
            string mailFolderId = null;
            Func<string, string> itemIdOf = id => isMail
                ? ExchangeHelpers.GenerateMessageID(mailFolderId ?? (mailFolderId = RemoteWrapper.GetFolderID(_currentUser, folderPath)), uint.Parse(id))
                : GenerateItemID(id, folderPath);

            var changes = new List<object>();
            var changeNames = new List<ItemsChoiceType2>();
            int limit = maxChanges > 0 ? maxChanges : int.MaxValue;
            bool complete = true;

            var current = new HashSet<string>(items.Select(i => i.Id));
            foreach (string gone in known.Keys.Where(id => !current.Contains(id)).ToList())
            {
                if (changes.Count >= limit) { complete = false; break; }
                known.Remove(gone);
                changes.Add(new SyncFolderItemsDeleteType { ItemId = new ItemIdType { Id = itemIdOf(gone) } });
                changeNames.Add(ItemsChoiceType2.Delete);
            }

            foreach (SyncItem item in items)
            {
                string version;
                bool isKnown = known.TryGetValue(item.Id, out version);
                if (isKnown && version == item.Version)
                    continue;
                if (changes.Count >= limit) { complete = false; break; }
                known[item.Id] = item.Version;
                // An item the client asked to ignore is taken into the state without being sent.
                if (ignoredIds.Contains(itemIdOf(item.Id)))
                    continue;

                if (isKnown && isMail)
                {
                    changes.Add(new SyncFolderItemsReadFlagType { ItemId = new ItemIdType { Id = itemIdOf(item.Id) }, IsRead = item.Version == "r" });
                    changeNames.Add(ItemsChoiceType2.ReadFlagChange);
                }
                else
                {
                    changes.Add(new SyncFolderItemsCreateOrUpdateType { Item = item.Build() });
                    changeNames.Add(isKnown ? ItemsChoiceType2.Update : ItemsChoiceType2.Create);
                }
            }

            return new SyncFolderItemsResponseMessageType
            {
                ResponseClass = ResponseClassType.Success,
                ResponseCode = ResponseCodeType.NoError,
                ResponseCodeSpecified = true,
                SyncState = WriteSyncState(known),
                IncludesLastItemInRange = complete,
                IncludesLastItemInRangeSpecified = true,
                Changes = new SyncFolderItemsChangesType { Items = changes.ToArray(), ItemsElementName = changeNames.ToArray() }
            };
        }

        /// <summary>
        /// The folder's items with their versions: mail by UID, read ("r") or unread ("u"); the
        /// other stores by id and the time of the item's last change.
        /// </summary>
        private List<SyncItem> GetSyncItems(UserData user, UserData storeUser, UserData owner, string folderPath, string ownerPath, ItemResponseShapeType shape)
        {
            var items = new List<SyncItem>();
            string ownerEmail = storeUser.EmailAddress;

            if (!ownerPath.Contains('*'))
            {
                MessageListing listing = RemoteWrapper.GetMessageList(user, ownerEmail, ownerPath, 0, int.MaxValue, MessageSortType.Date, true);
                foreach (MessageInfo info in listing.MessageInfoList)
                {
                    uint uid = info.Uid;
                    items.Add(new SyncItem
                    {
                        Id = uid.ToString(),
                        Version = info.MessageFlags.IsSeen ? "r" : "u",
                        Build = () =>
                        {
                            ZallaLio.Config.Messages.MessageData message = RemoteWrapper.GetMessage(user, ownerEmail, ownerPath, uid, false);
                            MessageType messageType = new MessageType();
                            SetItemProperties(shape, message, ref messageType, ownerPath, owner);
                            return messageType;
                        }
                    });
                }
            }
            else if (ownerPath == "contacts*")
            {
                ContactData[] contacts;
                ContactGroupData[] groups;
                ContactGroupData favorites;
                RemoteWrapper.GetAddressBook(user, ownerEmail, out contacts, out groups, out favorites);
                foreach (ContactData contact in contacts)
                {
                    ContactData c = contact;
                    items.Add(new SyncItem
                    {
                        Id = c.Guid,
                        Version = c.LastModifiedUTC.Ticks.ToString(),
                        Build = () =>
                        {
                            ContactItemType contactItem = new ContactItemType();
                            SetContactProperties(shape, c, ref contactItem, folderPath, owner);
                            return contactItem;
                        }
                    });
                }
            }
            else if (ownerPath.StartsWithInvariant("calendar*"))
            {
                string calendarName = ownerPath.IndexOf('|') > -1 ? ownerPath.Split('|')[1] : "Calendar_";
                CalendarData calendar = RemoteWrapper.GetCalendarEvents(user, storeUser.Domain, storeUser.UserName, calendarName);
                foreach (CalendarEventData ev in calendar.Events)
                {
                    CalendarEventData e = ev;
                    items.Add(new SyncItem
                    {
                        Id = e.UID,
                        Version = e.LastModifiedUTC.Ticks + "." + e.DataVersion,
                        Build = () =>
                        {
                            CalendarItemType calItem = new CalendarItemType();
                            SetCalendarItemProperties(shape, e, calItem, folderPath, owner);
                            return calItem;
                        }
                    });
                }
            }
            else if (ownerPath == "tasks*")
            {
                EvbeDex.ZallaLio.MailStore.TaskData tasks = RemoteWrapper.GetTasks(user, storeUser.Domain, storeUser.UserName, "");
                foreach (EvbeDex.ZallaLio.MailStore.TaskEventData task in tasks.Events.Clone())
                {
                    EvbeDex.ZallaLio.MailStore.TaskEventData t = task;
                    items.Add(new SyncItem
                    {
                        Id = t.UID,
                        Version = t.LastModifiedUTC.Ticks + "." + t.DataVersion,
                        Build = () =>
                        {
                            TaskType taskItem = new TaskType();
                            SetTaskProperties(shape, VCalendar.Parse(t.Data).TodoList[0], ref taskItem, owner);
                            return taskItem;
                        }
                    });
                }
            }
            else if (ownerPath == "notes*")
            {
                foreach (NoteData note in RemoteWrapper.GetNotes(user, ownerEmail))
                {
                    NoteData n = note;
                    items.Add(new SyncItem
                    {
                        Id = n.guid,
                        Version = n.LastModifiedUTC.Ticks.ToString(),
                        Build = () =>
                        {
                            MessageType noteItem = new MessageType();
                            SetNoteProperties(shape, n, ref noteItem, folderPath);
                            return noteItem;
                        }
                    });
                }
            }
            else
            {
                throw new ArgumentException("The folder " + folderPath + " holds no items to sync.");
            }
            return items;
        }

        /// <summary>
        /// The items a SyncState lists, by id, with their versions; none for an empty or
        /// unreadable state.
        /// </summary>
        private static Dictionary<string, string> ParseSyncState(string syncState)
        {
            var known = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(syncState))
                return known;
            string text;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(syncState));
            }
            catch (FormatException)
            {
                return known;
            }
            foreach (string line in text.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    known[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
            return known;
        }

        private static string WriteSyncState(Dictionary<string, string> known)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\n", known.Select(k => k.Key + "\t" + k.Value))));
        }
    }
}
