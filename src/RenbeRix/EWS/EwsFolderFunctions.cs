/*
 * Serves folder operations, out-of-office, free/busy, name resolution, subscriptions, event
 * polling, attachments and ID conversion for EWS, each as a static Do* handler that maps one
 * request to one response. Each handler first runs AuthenticateUser, which logs in with the Basic
 * credentials of the current HttpContext and, on failure, sends a 401 so the handler returns null.
 * Most replies are built as two parallel lists, messages and element names, kept equal in length
 * and order. Contacts, tasks, calendars, notes, the address list and shares exist as pseudo paths
 * containing '*' that RemoteWrapper maps to folder IDs, and the Set*FolderProperties helpers fill
 * folder objects by the requested shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using ZallaLio.RemoteInterface.DataClasses;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using System.Globalization;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using ZallaLio.Config;
using System.Threading;
using System.Net;
using HelperClasses = RenbeRix.HelperClasses;
using EWS;

namespace RenbeRix.EWS
{
    /// <summary>
    /// Holds no per-request state: apart from IsDebugMode, every handler works on its own locals
    /// and passes the authenticated UserData down to the helpers explicitly. The one exception is
    /// GetTimes, which reads Global.CurrentUser for its time-zone offset.
    /// </summary>
    public static class EwsFolderFunctions
    {
        #region MessageHandlers

        /// <summary>
        /// Gates AddDebugLog. It starts false and nothing in this class assigns it, so the
        /// watermark and per-folder count lines in DoGetEvents are only written if it is switched
        /// on here.
        /// </summary>
        static bool IsDebugMode = false;

        /// <summary>
        /// Forwards to Utility.AddEWSLog only when IsDebugMode is true. Callers still build their
        /// message string before the call, so any work inside that argument, such as the per-folder
        /// count query in DoGetEvents, runs whether or not logging is on.
        /// </summary>
        private static void AddDebugLog(string s)
        {
            if (IsDebugMode)
            {
                HelperClasses.Misc.Utility.AddEWSLog(s);
            }
        }

        /// <summary>
        /// Returns one FolderInfo message per requested ID, in request order. Distinguished IDs are
        /// searched in the user's folders first and fall back to proxy contacts, tasks, calendar
        /// and notes folders; plain IDs are tried as mail folders and then as pseudo paths read
        /// back from the ID table. An ID that resolves to nothing gets ErrorFolderNotFound instead
        /// of failing the request, while an exception anywhere aborts the whole call.
        /// </summary>
        public static GetFolderResponseType DoGetFolder(GetFolderType request)
        {
            // One counter for every calendar and tasks folder built in this request. The
            // additional-property helpers pre-increment it each time a client asks for the
            // folderorder property, so the first such folder reports 1, the next 2, and so on, in
            // build order.
            int folderOrder = 0;
            // Empty display name used for the user's own contacts, tasks and calendar. For
            // contacts it makes SetContactsFolderProperties fall back to GlobalStrings.Contacts;
            // for calendars it becomes the DisplayName as is, so an empty string is returned.
            string sharedName = "";
            try
            {
                UserData user;
                // On failure AuthenticateUser has already sent the 401, so the handler only needs
                // to stop and return null.
                if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
                {
                    ExchangeHelpers.CatchReturnNull();
                    return null;
                }
                // Logs the incoming request; the finished response is logged again just before it
                // is returned.
                ExchangeHelpers.AddLog(user, request);
                GetFolderResponseType response = new GetFolderResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();
                List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
                List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
                // Loaded once and reused for every distinguished ID in the loop.
                // GetFolderFromDistinguishedID searches only this array for inbox, drafts, sent
                // items, deleted items and junk; the root cases build their own listings.
                ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
                // Each requested ID produces exactly one message and one element name, including
                // the IdOnly shortcut below, so the two lists stay aligned with the request order.
                foreach (BaseFolderIdType entry in request.FolderIds)
                {
                    FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                    bool foundFolder = false;
                    // For contacts, tasks, calendar and notes GetFolderFromDistinguishedID has no
                    // case and returns null, so those IDs always fall through to the else-if
                    // branches below that build proxy folders.
                    if (entry.GetType() == typeof(DistinguishedFolderIdType))
                    {
                        //Get Distinguished Folder
                        ZallaLio.RemoteInterface.DataClasses.Folder targetFolder = GetFolderFromDistinguishedID(entry as DistinguishedFolderIdType, userFolders, user);
                        if (targetFolder != null)
                        {
                            FolderType folder = new FolderType();
                            // Parent path is passed empty; SetFolderProperties computes
                            // ParentFolderId from the folder's own Path instead.
                            SetFolderProperties(request.FolderShape, targetFolder, ref folder, "", user);
                            singleMessage.Folders = new BaseFolderType[] { folder };
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            foundFolder = true;
                        }
                        //If it's the Contacts folder
                        else if ((entry as DistinguishedFolderIdType).Id == DistinguishedFolderIdNameType.contacts)
                        {
                            ContactsFolderType contactsFolder = new ContactsFolderType();
                            // Path 'contacts*' with a null owner and the empty sharedName selects
                            // the user's own address book and its localized Contacts name.
                            SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "contacts*", null, user, sharedName);
                            singleMessage.Folders = new BaseFolderType[] { contactsFolder };
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            foundFolder = true;
                        }
                        //Or if it's the Tasks folder
                        else if ((entry as DistinguishedFolderIdType).Id == DistinguishedFolderIdNameType.tasks)
                        {
                            TasksFolderType tasksFolder = new TasksFolderType();
                            // An empty owner marks the user's own task list, so the folder ID
                            // comes from the 'tasks*' pseudo path and the parent is msgfolderroot.
                            SetTasksFolderProperties(request.FolderShape, ref tasksFolder, "", user, ref folderOrder, sharedName);
                            singleMessage.Folders = new BaseFolderType[] { tasksFolder };
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            foundFolder = true;
                        }
                        //Or if it's the Calendar folder
                        else if ((entry as DistinguishedFolderIdType).Id == DistinguishedFolderIdNameType.calendar)
                        {
                            CalendarFolderType calendarFolder = new CalendarFolderType();
                            // No uid is passed, so the default calendar is returned with its ID
                            // taken from the plain 'calendar*' path.
                            SetCalendarFolderProperties(request.FolderShape, ref calendarFolder, "", user, ref folderOrder, sharedName);
                            singleMessage.Folders = new BaseFolderType[] { calendarFolder };
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            foundFolder = true;
                        }
                        //Or if it's the Notes folder
                        else if ((entry as DistinguishedFolderIdType).Id == DistinguishedFolderIdNameType.notes)
                        {
                            FolderType notesFolder = new FolderType();
                            // Notes have no store folder, so a proxy for the 'notes*' path stands
                            // in; SetFolderProperties later gives it the IPF.StickyNote class
                            // because of that path.
                            ZallaLio.RemoteInterface.DataClasses.Folder notesProxy = ExchangeHelpers.GenerateProxyFolder(HelperClasses.GlobalStrings.Notes, null, "notes*");
                            // Sets the proxy's message count to the number of notes so the Default
                            // and AllProperties shapes report it as TotalCount.
                            notesProxy.TotalMessages = HelperClasses.RemoteWrapper.GetNotes(user, user.EmailAddress).Length;
                            SetFolderProperties(request.FolderShape, notesProxy, ref notesFolder, "", user);
                            singleMessage.Folders = new BaseFolderType[] { notesFolder };
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            foundFolder = true;
                        }
                    }
                    else if (entry is FolderIdType)
                    {
                        // An IdOnly request with no extra properties needs nothing but the ID, so
                        // the requested ID is echoed back without any store lookup, and the reply
                        // does not depend on whether it resolves. The branch adds its own message
                        // and uses continue to skip the shared add at the loop's end.
                        if (request.FolderShape.BaseShape == DefaultShapeNamesType.IdOnly && request.FolderShape.AdditionalProperties == null)
                        {
                            singleMessage.Folders = new BaseFolderType[] { new FolderType { FolderId = new FolderIdType { Id = (entry as FolderIdType).Id } } };
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.GetFolderResponseMessage);
                            continue;
                        }

                        FolderIdType specficiedFolder = entry as FolderIdType;
                        // Null means the ID does not name a real mail folder; the else branch then
                        // reads the ID's stored path to recognise one of the pseudo folders.
                        ZallaLio.RemoteInterface.DataClasses.Folder folder = HelperClasses.RemoteWrapper.GetFolderFromID(user, specficiedFolder.Id);

                        if (folder != null)
                        {
                            foundFolder = true;
                            FolderType singleFolder = new FolderType();
                            SetFolderProperties(request.FolderShape, folder, ref singleFolder, "", user);

                            singleMessage.Folders = new BaseFolderType[] { singleFolder };
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.ResponseClass = ResponseClassType.Success;
                        }
                        else
                        {
                            // The ID table stores a path per ID; for pseudo folders this is a
                            // marker such as 'calendar*|uid', 'globaladdresslist*' or
                            // 'publicfoldersroot*\\owner|item'.
                            string folderPath = HelperClasses.RemoteWrapper.GetFolderPathFromID(user, specficiedFolder.Id);
                            //Is it a calendar?
                            if (folderPath.StartsWithInvariant("calendar*"))
                            {


                                CalendarTaskViewSettings personalCalView = null;
                                UserMailSettingsData settings = HelperClasses.RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);
                                string uid = null;
                                string[] tokens = folderPath.Split('|');
                                if (tokens.Length == 2)
                                {
                                    uid = tokens[1];
                                    // Matches the view setting whose UID equals the token; its
                                    // FriendlyName becomes the folder's display name.
                                    personalCalView = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar && p.UID == uid);
                                }
                                else
                                {
                                    // Without a uid the first PersonalCalendar view in the list is
                                    // taken, whether or not it carries IsDefault.
                                    personalCalView = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar);
                                }
                                // No matching view leaves the display name empty rather than
                                // failing the lookup.
                                string sharedCalName = personalCalView != null ? personalCalView.FriendlyName : "";
                                CalendarFolderType calendarFolder = new CalendarFolderType();
                                // Passing the same uid (null for the default) makes
                                // SetCalendarFolderProperties rebuild the ID from the path that
                                // was just read, so the returned ID matches the requested one.
                                SetCalendarFolderProperties(request.FolderShape, ref calendarFolder, "", user, ref folderOrder, sharedCalName, uid);

                                singleMessage.Folders = new BaseFolderType[] { calendarFolder };
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseCodeSpecified = true;
                                foundFolder = true;
                            }
                            else if (folderPath == "globaladdresslist*")
                            {
                                ContactsFolderType contactsFolder = new ContactsFolderType();
                                // The address list has no owner, hence the null owner name; its
                                // display name comes from GlobalStrings.
                                SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "globaladdresslist*", null, user, HelperClasses.GlobalStrings.GlobalAddressList);

                                singleMessage.Folders = new BaseFolderType[] { contactsFolder };
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseCodeSpecified = true;
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                foundFolder = true;
                            }
                            else if (folderPath == "root*")
                            {
                                FolderType singleFolder = new FolderType();
                                // The root proxy gets a fresh recursive listing as its children
                                // rather than reusing the userFolders array loaded above.
                                ZallaLio.RemoteInterface.DataClasses.Folder folderTemplate = ExchangeHelpers.GenerateProxyFolder("root*", HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress), null);
                                SetFolderProperties(request.FolderShape, folderTemplate, ref singleFolder, "", user);

                                singleMessage.Folders = new BaseFolderType[] { singleFolder };
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                singleMessage.ResponseCodeSpecified = true;
                                foundFolder = true;
                            }
                            else if (folderPath.StartsWith("publicfoldersroot*"))
                            {
                                // Removing the prefix leaves either '' for the shared root or
                                // '\\owner|item' for one shared item.
                                folderPath = folderPath.Replace("publicfoldersroot*", "");
                                if (folderPath.Length == 0)
                                {
                                    FolderType singleFolder = new FolderType();
                                    // The shared root has no store folder, so
                                    // GenerateSharedFoldersRoot builds a template Folder for it on
                                    // each request.
                                    SetFolderProperties(request.FolderShape, GenerateSharedFoldersRoot(user), ref singleFolder, "", user);

                                    singleMessage.Folders = new BaseFolderType[] { singleFolder };
                                    singleMessage.ResponseCode = ResponseCodeType.NoError;
                                    singleMessage.ResponseCodeSpecified = true;
                                    singleMessage.ResponseClass = ResponseClassType.Success;
                                }
                                else
                                {
                                    // Drops the leading backslash, so '\\owner|calendar*' becomes
                                    // 'owner|calendar*' and splits into the owner name and the
                                    // item token.
                                    folderPath = folderPath.Remove(0, 1);
                                    string[] tokens = folderPath.Split('|');
                                    // Pseudo item names are rewritten to the ItemID values share
                                    // connectors use for a whole calendar, address book or task
                                    // list, e.g. 'calendar*' becomes 'Calendar_'. A shared mail
                                    // folder's token is left as is and must equal the connector's
                                    // ItemID directly.
                                    if (tokens[1].EqualsInvariant("calendar*"))
                                    {
                                        tokens[1] = "Calendar_";
                                    }
                                    if (tokens[1].EqualsInvariant("contacts*"))
                                    {
                                        tokens[1] = "AddressBook_";
                                    }
                                    if (tokens[1].EqualsInvariant("tasks*"))
                                    {
                                        tokens[1] = "Tasks_";
                                    }
                                    // The connector must match both item ID and owner name; if
                                    // none does, foundFolder stays false and the shared not-found
                                    // reply below is used.
                                    ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetUsersShareConnectors(user).FirstOrDefault(scd => scd.ItemID.EqualsInvariant(tokens[1]) && scd.OwnerUsername.EqualsInvariant(tokens[0]));
                                    if (connector != null)
                                    {
                                        // The share type decides which EWS folder class is built.
                                        // A connector of any other type, such as Notes, matches no
                                        // case and ends as not found.
                                        switch (connector.ShareType)
                                        {
                                            case ZallaLio.RemoteInterface.Sharing.SharingItem.Folder:
                                                FolderType singleFolder = new FolderType();
                                                foundFolder = true;
                                                // GenerateSharedFolderWrapper turns the connector
                                                // into a Folder so the mail-folder property code can
                                                // be reused for shared mail folders.
                                                SetFolderProperties(request.FolderShape, ExchangeHelpers.GenerateSharedFolderWrapper(connector), ref singleFolder, "", user);

                                                singleMessage.Folders = new BaseFolderType[] { singleFolder };
                                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                                singleMessage.ResponseCodeSpecified = true;
                                                singleMessage.ResponseClass = ResponseClassType.Success;
                                                break;
                                            case ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook:
                                                ContactsFolderType contactsFolder = new ContactsFolderType();
                                                foundFolder = true;
                                                // The path passed here is rebuilt from the owner
                                                // name so the contacts folder's ID is looked up
                                                // under 'publicfoldersroot*\\owner|contacts*', the
                                                // same form the request's ID resolved from.
                                                SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "publicfoldersroot*\\" + connector.OwnerUsername + "|contacts*", connector.OwnerUsername, user, connector.FriendlyName);

                                                singleMessage.Folders = new BaseFolderType[] { contactsFolder };
                                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                                singleMessage.ResponseCodeSpecified = true;
                                                singleMessage.ResponseClass = ResponseClassType.Success;
                                                break;
                                            case ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar:
                                                CalendarFolderType calendarFolder = new CalendarFolderType();
                                                foundFolder = true;
                                                // The owner name goes in the ownerEmail parameter;
                                                // SetCalendarFolderProperties uses it to build
                                                // 'publicfoldersroot*\\owner|calendar*' for the ID
                                                // and to take the shared parent.
                                                SetCalendarFolderProperties(request.FolderShape, ref calendarFolder, connector.OwnerUsername, user, ref folderOrder, connector.FriendlyName);

                                                singleMessage.Folders = new BaseFolderType[] { calendarFolder };
                                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                                singleMessage.ResponseCodeSpecified = true;
                                                singleMessage.ResponseClass = ResponseClassType.Success;
                                                break;
                                            case ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks:
                                                TasksFolderType tasksFolder = new TasksFolderType();
                                                foundFolder = true;
                                                // As for calendars, a non-empty owner switches the
                                                // tasks folder to the shared ID path, the shared
                                                // parent and the connector's friendly name.
                                                SetTasksFolderProperties(request.FolderShape, ref tasksFolder, connector.OwnerUsername, user, ref folderOrder, connector.FriendlyName);

                                                singleMessage.Folders = new BaseFolderType[] { tasksFolder };
                                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                                singleMessage.ResponseCodeSpecified = true;
                                                singleMessage.ResponseClass = ResponseClassType.Success;
                                                break;
                                        }
                                    }                                       
                                }
                            }
                        }
                    }
                    // Shared fallback for every path above that did not set foundFolder. It
                    // replaces any fields already set with the error class, the not-found code and
                    // text, a Folders array holding one null entry, and DescriptiveLinkKey 0.
                    if (!foundFolder)
                    {
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                        singleMessage.MessageText = "The specified object was not found in the store.";
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.Folders = new BaseFolderType[1];
                        singleMessage.DescriptiveLinkKey = 0;
                        singleMessage.DescriptiveLinkKeySpecified = true;
                    }
                    // One message and one element name per requested ID, appended together so
                    // ItemsElementName[i] always describes Items[i].
                    messageCollection.Add(singleMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.GetFolderResponseMessage);
                }
                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            catch (Exception e)
            {
                HelperClasses.Misc.Utility.LogError(e, "EWS Exception in GetFolder");
            }
            ExchangeHelpers.CatchReturnNull();
            return null;
        }

        /// <summary>
        /// Returns the children of each requested parent folder. A request with any Restriction is
        /// answered differently: it gets one message listing every personal calendar plus the
        /// user's own tasks folder. Otherwise each parent ID yields one message of its child
        /// folders, with pseudo folders such as notes, contacts, tasks and shared items appended
        /// for specific roots. There is no try/catch here, so exceptions from the helpers escape to
        /// the caller.
        /// </summary>
        public static FindFolderResponseType DoFindFolder(FindFolderType request)
        {
            UserData user;
            // Folder-order counter shared by every calendar and tasks folder in this response,
            // including the shared ones added under the shared root.
            int _folderOrder = 0;
            string sharedName = "";
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            FindFolderResponseType response = new FindFolderResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            // The restriction's content is never read; its presence alone selects this branch.
            if (request.Restriction != null)
            {
                List<BaseFolderType> restrictedFolders = new List<BaseFolderType>();
                // Only the user's personal calendars are listed here; shared calendars are not
                // part of this reply.
                foreach (CalendarTaskViewSettings calendarView in HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar))
                {
                    CalendarFolderType calendarFolder = new CalendarFolderType();
                    // The default calendar is passed without a uid so its ID comes from
                    // 'calendar*'; every other calendar uses 'calendar*|UID', the same form
                    // DoGetFolder, DoUpdateFolder and DoDeleteFolder split on '|'.
                    string calendarUid = calendarView.IsDefault ? null : calendarView.UID;
                    string calendarName = calendarView.FriendlyName;
                    SetCalendarFolderProperties(request.FolderShape, ref calendarFolder, "", user, ref _folderOrder, calendarName, calendarUid);
                    restrictedFolders.Add(calendarFolder);
                }
                // Exactly one tasks folder, the user's own, is appended after the calendars.
                TasksFolderType tasksFolder = new TasksFolderType();
                SetTasksFolderProperties(request.FolderShape, ref tasksFolder, "", user, ref _folderOrder, sharedName);
                restrictedFolders.Add(tasksFolder);
                FindFolderResponseMessageType restrictedMessage = new FindFolderResponseMessageType();
                restrictedMessage.ResponseClass = ResponseClassType.Success;
                restrictedMessage.ResponseCode = ResponseCodeType.NoError;
                restrictedMessage.ResponseCodeSpecified = true;
                restrictedMessage.RootFolder = new FindFolderParentType();
                // Paging offset and total are both the list size, e.g. two calendars plus tasks
                // gives 3 for each, and IncludesLastItemInRange marks the list as complete.
                restrictedMessage.RootFolder.IndexedPagingOffset = restrictedFolders.Count;
                restrictedMessage.RootFolder.IndexedPagingOffsetSpecified = true;
                restrictedMessage.RootFolder.TotalItemsInView = restrictedFolders.Count;
                restrictedMessage.RootFolder.TotalItemsInViewSpecified = true;
                restrictedMessage.RootFolder.IncludesLastItemInRange = true;
                restrictedMessage.RootFolder.IncludesLastItemInRangeSpecified = true;
                restrictedMessage.RootFolder.Folders = restrictedFolders.ToArray();
                messageCollection.Add(restrictedMessage);
                itemsElementCollection.Add(ItemsChoiceType4.FindFolderResponseMessage);
            }
            else
            {
                // Loaded once for all parent IDs and passed to GetFolderFromDistinguishedID.
                ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
                foreach (BaseFolderIdType entry in request.ParentFolderIds)
                {
                    List<BaseFolderType> folderList = new List<BaseFolderType>();
                    // Starts as Folder.Empty; each branch replaces it, and a null value afterwards
                    // selects the not-found reply.
                    ZallaLio.RemoteInterface.DataClasses.Folder targetFolder = ZallaLio.RemoteInterface.DataClasses.Folder.Empty;

                    if (entry.GetType() == typeof(DistinguishedFolderIdType))
                    {
                        //Get Distinguished Folder
                        targetFolder = GetFolderFromDistinguishedID(entry as DistinguishedFolderIdType, userFolders, user);

                    }
                    else if (entry.GetType() == typeof(FolderIdType))
                    {
                        // A null or Empty result means the ID is not a mail folder, so its stored
                        // path is read to find a pseudo folder.
                        targetFolder = HelperClasses.RemoteWrapper.GetFolderFromID(user, (entry as FolderIdType).Id);
                        if (targetFolder == null || targetFolder == ZallaLio.RemoteInterface.DataClasses.Folder.Empty)
                        {
                            string folderIDresult = HelperClasses.RemoteWrapper.GetFolderPathFromID(user, (entry as FolderIdType).Id);
                            if (folderIDresult.StartsWith("publicfoldersroot*"))
                            {
                                // E.g. 'publicfoldersroot*\\owner|contacts*' becomes tokens
                                // ['owner', 'contacts*']. The share is then picked by owner and
                                // share type, not by item ID, so the first connector of that type
                                // for the owner is used.
                                string[] tokens = folderIDresult.Replace("publicfoldersroot*\\", "").Split('|');
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] connectors = HelperClasses.RemoteWrapper.GetUsersShareConnectors(user);
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = null;
                                switch (tokens[1])
                                {
                                    case "contacts*":
                                        connector = connectors.Where(x => x.OwnerUsername == tokens[0] && x.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook).FirstOrDefault();
                                        break;
                                    case "tasks*":
                                        connector = connectors.Where(x => x.OwnerUsername == tokens[0] && x.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks).FirstOrDefault();
                                        break;
                                    case "calendar*":
                                    // Both spellings of the calendar marker select the owner's
                                    // calendar share.
                                    case "calendars*":
                                        connector = connectors.Where(x => x.OwnerUsername == tokens[0] && x.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar).FirstOrDefault();
                                        break;
                                    case "notes*":
                                        connector = connectors.Where(x => x.OwnerUsername == tokens[0] && x.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Notes).FirstOrDefault();
                                        break;
                                }

                                // The wrapper folder itself is added with its own Path as parent
                                // path; its subfolders are then crawled by the shared block below
                                // because targetFolder is now set.
                                targetFolder = connector == null ? null : ExchangeHelpers.GenerateSharedFolderWrapper(connector);
                                FolderType folderType = new FolderType();
                                SetFolderProperties(request.FolderShape, targetFolder, ref folderType, targetFolder.Path, user);
                                folderList.Add(folderType);
                            }
                            else if (folderIDresult == "globaladdresslist*")
                            {
                                // The address list has no children to crawl, so its message,
                                // holding the address list as its only folder, is built and added
                                // here.
                                ContactsFolderType contactsFolder = new ContactsFolderType();
                                SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "globaladdresslist*", null, user, "Global Address List");
                                folderList.Add(contactsFolder);
                                FindFolderResponseMessageType result = new FindFolderResponseMessageType();
                                result.ResponseClass = ResponseClassType.Success;
                                result.ResponseCode = ResponseCodeType.NoError;
                                result.ResponseCodeSpecified = true;
                                result.RootFolder = new FindFolderParentType();
                                result.RootFolder.TotalItemsInView = folderList.Count;
                                result.RootFolder.TotalItemsInViewSpecified = true;
                                result.RootFolder.IncludesLastItemInRange = true;
                                result.RootFolder.IncludesLastItemInRangeSpecified = true;
                                result.RootFolder.Folders = folderList.ToArray();
                                messageCollection.Add(result);
                                itemsElementCollection.Add(ItemsChoiceType4.FindFolderResponseMessage);
                                // Leaves the loop over parent IDs at once.
                                break;
                            }
                            else if (folderIDresult == "root*")
                            {
                                // The root proxy uses the userFolders listing loaded above as its
                                // children.
                                targetFolder = ExchangeHelpers.GenerateProxyFolder("root*", userFolders, null);
                            }
                        }
                    }

                    // Common path for every resolved parent: crawl its subfolders, then append the
                    // pseudo folders that belong to the specific root.
                    if (targetFolder != null)
                    {
                        // Traversal Shallow reports each direct child only; Deep lets CrawlFolder
                        // descend below each child as well.
                        bool isDeepCrawl = request.Traversal == FolderQueryTraversalType.Deep;
                        foreach (ZallaLio.RemoteInterface.DataClasses.Folder subFolder in targetFolder.SubFolders)
                        {
                            CrawlFolder(request.FolderShape, subFolder, isDeepCrawl, ref folderList, user);
                        }

                        // Under 'root*' the notes proxy is listed in addition to the mail folders,
                        // reported with 'msgfolderroot*' as its parent path.
                        if (targetFolder.Path == "root*")
                        {
                            FolderType notesFolder = new FolderType();
                            SetFolderProperties(request.FolderShape, ExchangeHelpers.GenerateProxyFolder(HelperClasses.GlobalStrings.Notes, null, "notes*"), ref notesFolder, "msgfolderroot*", user);
                            folderList.Add(notesFolder);
                        }

                        // Under 'msgfolderroot*' the user's own contacts and tasks folders are
                        // appended after the mail folders; calendars are not added here.
                        if (targetFolder.Path == "msgfolderroot*")
                        {
                            ContactsFolderType contactsFolder = new ContactsFolderType();
                            SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "contacts*", null, user, sharedName);
                            folderList.Add(contactsFolder);

                            TasksFolderType tasksFolder = new TasksFolderType();
                            SetTasksFolderProperties(request.FolderShape, ref tasksFolder, "", user, ref _folderOrder, sharedName);
                            folderList.Add(tasksFolder);
                        }

                        // The shared root lists only what the domain enables: each flag in the
                        // domain settings switches one kind of share on, and each kind lists the
                        // user's connectors of that type with Access of Read or higher.
                        if (targetFolder.Path == "publicfoldersroot*")
                        {
                            // Read once for the whole shared-root listing; the connectors array is
                            // then filtered once per share kind.
                            DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(user, user.Domain);
                            ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] connectors = HelperClasses.RemoteWrapper.GetUsersShareConnectors(user);

                            //Start Shared GAL
                            if (domainSettings.SharedGlobalAddressList)
                            {
                                ContactsFolderType contactsFolder = new ContactsFolderType();
                                SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "globaladdresslist*", null, user, HelperClasses.GlobalStrings.GlobalAddressList);
                                folderList.Add(contactsFolder);
                            }
                            //End GAL
                            //Start Shared Folders
                            if (domainSettings.SharedFolders)
                            {
                                // Shared mail folders are wrapped with GenerateSharedFolderWrapper
                                // and reported under 'publicfoldersroot*'.
                                connectors.Where(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Folder && s.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read)
                                    .Each(s =>
                                    {
                                        ZallaLio.RemoteInterface.DataClasses.Folder folderTemplate = ExchangeHelpers.GenerateSharedFolderWrapper(s);
                                        FolderType singleFolder = new FolderType();
                                        SetFolderProperties(request.FolderShape, folderTemplate, ref singleFolder, "publicfoldersroot*", user);
                                        folderList.Add(singleFolder);
                                    });
                            }
                            //End Shared Folders
                            //Start Shared Calendars
                            if (domainSettings.SharedCalendars)
                            {
                                // Calendars flagged IsDomainResource are left out of the shared
                                // list.
                                connectors.Where(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar && s.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read && !s.IsDomainResource)
                                    .Each(s =>
                                    {
                                        CalendarFolderType calFolder = new CalendarFolderType();
                                        SetCalendarFolderProperties(request.FolderShape, ref calFolder, s.OwnerUsername, user, ref _folderOrder, s.FriendlyName);
                                        folderList.Add(calFolder);
                                    });
                            }
                            //End Shared Calendars
                            //Start Shared Contacts
                            if (domainSettings.SharedContacts)
                            {
                                // The contacts path is built as
                                // 'publicfoldersroot*\\owner|contacts*', matching what DoGetFolder
                                // resolves for a shared address book.
                                connectors.Where(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook && s.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read)
                                    .Each(s =>
                                    {
                                        ContactsFolderType contactsFolder = new ContactsFolderType();
                                        SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "publicfoldersroot*\\" + s.OwnerUsername + "|contacts*", s.OwnerUsername, user, s.FriendlyName);
                                        folderList.Add(contactsFolder);
                                    });

                            }
                            //End Shared Contacts
                            //Start Shared Tasks
                            if (domainSettings.SharedTasks)
                            {
                                connectors.Where(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks && s.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read)
                                    .Each(s =>
                                    {
                                        TasksFolderType folderType = new TasksFolderType();
                                        SetTasksFolderProperties(request.FolderShape, ref folderType, s.OwnerUsername, user, ref _folderOrder, s.FriendlyName);
                                        folderList.Add(folderType);
                                    });

                            }
                            //End Shared Tasks
                        }
                        // One success message per resolved parent; paging is not supported, so
                        // IncludesLastItemInRange is always true and the total is the list size.
                        FindFolderResponseMessageType singleMessage = new FindFolderResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Success;
                        singleMessage.ResponseCode = ResponseCodeType.NoError;
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.RootFolder = new FindFolderParentType();
                        singleMessage.RootFolder.TotalItemsInView = folderList.Count;
                        singleMessage.RootFolder.TotalItemsInViewSpecified = true;
                        singleMessage.RootFolder.IncludesLastItemInRange = true;
                        singleMessage.RootFolder.IncludesLastItemInRangeSpecified = true;
                        singleMessage.RootFolder.Folders = folderList.ToArray();
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.FindFolderResponseMessage);
                    }
                    else
                    {
                        // A parent that could not be resolved gets ErrorFolderNotFound with no
                        // root folder.
                        FindFolderResponseMessageType singleMessage = new FindFolderResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.MessageText = "The specified object was not found in the store.";
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.FindFolderResponseMessage);
                    }
                }
            }


            // The two collections were appended together for each parent, so their order matches.
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Without a SyncState it returns the whole hierarchy as Create changes; with one it
        /// reports folder events since the time the state holds. The state is the UTC time of the
        /// call, formatted with the current culture and encoded by EncodeTo64; the next call
        /// decodes it and parses it with DateTime.Parse, which also uses the current culture, so
        /// both calls must run under the same culture for the state to parse.
        /// </summary>
        public static SyncFolderHierarchyResponseType DoSyncFolderHierarchy(SyncFolderHierarchyType request)
        {
            // Serves as the folder-order counter for every calendar and tasks folder built in this
            // response.
            int unused = 0;
            string sharedName = "";
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            SyncFolderHierarchyResponseType response = new SyncFolderHierarchyResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            SyncFolderHierarchyResponseMessageType singleMessage = new SyncFolderHierarchyResponseMessageType();
            singleMessage.Changes = new SyncFolderHierarchyChangesType();
            List<SyncFolderHierarchyCreateOrUpdateType> createAndUpdate = new List<SyncFolderHierarchyCreateOrUpdateType>();
            List<SyncFolderHierarchyDeleteType> delete = new List<SyncFolderHierarchyDeleteType>();
            List<ItemsChoiceType1> createAndUpdateItemsElements = new List<ItemsChoiceType1>();
            List<ItemsChoiceType1> deleteItemsElements = new List<ItemsChoiceType1>();
            List<BaseFolderType> foldersToSync;
            // Null or empty SyncState means the client has nothing yet and receives a full
            // listing.
            if (String.IsNullOrEmpty(request.SyncState))
            {
                foldersToSync = new List<BaseFolderType>();
                // Each top-level folder and every folder below it is added by
                // SyncAllFoldersRecursively, with 'msgfolderroot*' as the parent path of the top
                // level.
                foreach (ZallaLio.RemoteInterface.DataClasses.Folder folder in HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress))
                {
                    SyncAllFoldersRecursively(request.FolderShape, folder, "msgfolderroot*", ref foldersToSync, user);
                }
                UserMailSettingsData settings = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress);
                FolderType notesFolder = new FolderType();
                // Notes get the same proxy as in DoGetFolder, with TotalMessages set to the
                // current note count.
                ZallaLio.RemoteInterface.DataClasses.Folder notesProxy = ExchangeHelpers.GenerateProxyFolder(HelperClasses.GlobalStrings.Notes, null, "notes*");
                notesProxy.TotalMessages = HelperClasses.RemoteWrapper.GetNotes(user, user.EmailAddress).Length;
                SetFolderProperties(request.FolderShape, notesProxy, ref notesFolder, "", user);
                // Set explicitly so the client can recognise the proxy as the distinguished notes
                // folder.
                notesFolder.DistinguishedFolderId = DistinguishedFolderIdNameType.notes;
                foldersToSync.Add(notesFolder);

                ContactsFolderType contactsFolder = new ContactsFolderType();
                SetContactsFolderProperties(request.FolderShape, ref contactsFolder, "contacts*", null, user, sharedName);
                foldersToSync.Add(contactsFolder);

                TasksFolderType tasksFolder = new TasksFolderType();
                SetTasksFolderProperties(request.FolderShape, ref tasksFolder, "", user, ref unused, sharedName);
                foldersToSync.Add(tasksFolder);

                CalendarFolderType calendarFolder = new CalendarFolderType();
                // The default calendar is the PersonalCalendar view flagged IsDefault; its
                // FriendlyName names the folder, or the empty sharedName if no view carries the
                // flag.
                CalendarTaskViewSettings personalCalView = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar && p.IsDefault);
                SetCalendarFolderProperties(request.FolderShape, ref calendarFolder, "", user, ref unused, personalCalView != null ? personalCalView.FriendlyName : sharedName);
                foldersToSync.Add(calendarFolder);

                // Every other personal calendar is listed with its UID, so its ID comes from
                // 'calendar*|UID' and matches what DoGetFolder and DoDeleteFolder expect.
                foreach (CalendarTaskViewSettings otherCalendar in settings.CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar && !p.IsDefault))
                {
                    CalendarFolderType personalCalendar = new CalendarFolderType();
                    SetCalendarFolderProperties(request.FolderShape, ref personalCalendar, "", user, ref unused, otherCalendar.FriendlyName, otherCalendar.UID);
                    foldersToSync.Add(personalCalendar);
                }

                // Everything in the initial sync is reported as a Create; Updates and Deletes only
                // occur in incremental syncs.
                foreach (BaseFolderType folder in foldersToSync)
                {
                    createAndUpdate.Add(new SyncFolderHierarchyCreateOrUpdateType { Item = folder });
                    createAndUpdateItemsElements.Add(ItemsChoiceType1.Create);
                }

                // The new state is the time of this call, so the next incremental sync asks for
                // events after now.
                DateTime watermark = DateTime.UtcNow;
                string base64watermark = ExchangeHelpers.EncodeTo64(watermark.ToString(CultureInfo.CurrentCulture));
                singleMessage.SyncState = base64watermark;
            }
            else
            {
                // The previous state is decoded and parsed back into a time; a state that does not
                // decode or parse throws, and nothing here catches it.
                DateTime previousWatermark = DateTime.Parse(ExchangeHelpers.DecodeFrom64(request.SyncState));
                // Taken before the events are read, so a change recorded while they are being read
                // is newer than the new state and will be read again next time rather than missed.
                DateTime watermark = DateTime.UtcNow;
                string newWatermark = ExchangeHelpers.EncodeTo64(watermark.ToString(CultureInfo.CurrentCulture));
                List<ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSFolderModification> folderModifications = HelperClasses.RemoteWrapper.GetEWSFolderEvents(user, previousWatermark);
                // These three dictionaries serve as sets (their values are always 0) so each
                // folder ID appears at most once per change kind even when the event list repeats
                // it; the same folder can still show up once as Added and once as Modified.
                Dictionary<string, int> addedFolderIDs = new Dictionary<string, int>();
                Dictionary<string, int> deletedFolderIDs = new Dictionary<string, int>();
                Dictionary<string, int> updatedFolderIDs = new Dictionary<string, int>();
                foreach (ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSFolderModification modification in folderModifications)
                {
                    switch (modification.ModType)
                    {
                        case ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModificationType.Deleted:
                            if (!deletedFolderIDs.ContainsKey(modification.FolderID))
                            {
                                delete.Add(new SyncFolderHierarchyDeleteType { FolderId = new FolderIdType() { Id = modification.FolderID } });
                                deleteItemsElements.Add(ItemsChoiceType1.Delete);
                                deletedFolderIDs[modification.FolderID] = 0;
                            }
                            break;
                        case ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModificationType.Modified:
                            if (!updatedFolderIDs.ContainsKey(modification.FolderID))
                            {
                                FolderType singleFolder = new FolderType();
                                // A folder that has since disappeared returns null and its
                                // Modified event is dropped silently.
                                ZallaLio.RemoteInterface.DataClasses.Folder folder = HelperClasses.RemoteWrapper.GetFolderFromID(user, modification.FolderID);
                                if (folder != null)
                                {
                                    SetFolderProperties(request.FolderShape, folder, ref singleFolder, "", user);
                                    createAndUpdate.Add(new SyncFolderHierarchyCreateOrUpdateType { Item = singleFolder });
                                    createAndUpdateItemsElements.Add(ItemsChoiceType1.Update);
                                    updatedFolderIDs[modification.FolderID] = 0;
                                }
                            }
                            break;
                        case ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModificationType.Added:
                            if (!addedFolderIDs.ContainsKey(modification.FolderID))
                            {
                                FolderType singleFolder = new FolderType();
                                // As for updates, an added folder that no longer exists is
                                // skipped, and the ID is not marked so a later event for it is
                                // tried again.
                                ZallaLio.RemoteInterface.DataClasses.Folder folder = HelperClasses.RemoteWrapper.GetFolderFromID(user, modification.FolderID);
                                if (folder != null)
                                {
                                    SetFolderProperties(request.FolderShape, folder, ref singleFolder, "", user);
                                    createAndUpdate.Add(new SyncFolderHierarchyCreateOrUpdateType { Item = singleFolder });
                                    createAndUpdateItemsElements.Add(ItemsChoiceType1.Create);
                                    addedFolderIDs[modification.FolderID] = 0;
                                }
                            }
                            break;
                    }
                }
                // Replaces the client's state only after all events have been turned into changes.
                singleMessage.SyncState = newWatermark;
            }
            singleMessage.ResponseClass = ResponseClassType.Success;
            singleMessage.ResponseCode = ResponseCodeType.NoError;
            singleMessage.ResponseCodeSpecified = true;

            // The whole change set is returned at once, so the response always claims to include
            // the last folder.
            singleMessage.IncludesLastFolderInRange = true;
            singleMessage.IncludesLastFolderInRangeSpecified = true;
            // All creates and updates come before all deletes, and the element-name list is
            // concatenated in the same order so each ItemsElementName entry matches its change
            // item.
            List<object> changes = new List<object>();
            changes.AddRange(createAndUpdate);
            changes.AddRange(delete);
            singleMessage.Changes.Items = changes.ToArray();
            createAndUpdateItemsElements.AddRange(deleteItemsElements);
            singleMessage.Changes.ItemsElementName = createAndUpdateItemsElements.ToArray();
            messageCollection.Add(singleMessage);
            itemsElementCollection.Add(ItemsChoiceType4.SyncFolderHierarchyResponseMessage);
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            // The response is logged only for incremental syncs; the initial full listing is not
            // logged.
            if (!String.IsNullOrEmpty(request.SyncState))
            {
                ExchangeHelpers.AddLog(user, response);
            }
            return response;
        }

        /// <summary>
        /// Creates each requested folder under the resolved parent. Plain folders become store
        /// folders and get an ID entry for their path; calendar folders become new personal
        /// calendars registered as 'calendar*|id'; any other folder class is refused with
        /// ErrorCreateSubfolderAccessDenied. If the parent cannot be resolved, plain folders are
        /// created at the top level.
        /// </summary>
        public static CreateFolderResponseType DoCreateFolder(CreateFolderType request)
        {

            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            CreateFolderResponseType response = new CreateFolderResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            // Loaded only so a distinguished parent ID can be resolved.
            ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
            // Starts as Folder.Empty so an unsupported parent ID type leads to the top-level
            // branch below.
            ZallaLio.RemoteInterface.DataClasses.Folder parentFolder = ZallaLio.RemoteInterface.DataClasses.Folder.Empty;
            if (request.ParentFolderId.Item.GetType() == typeof(DistinguishedFolderIdType))
            {
                parentFolder = GetFolderFromDistinguishedID((DistinguishedFolderIdType)request.ParentFolderId.Item, userFolders, user);
            }
            else if (request.ParentFolderId.Item.GetType() == typeof(FolderIdType))
            {
                parentFolder = HelperClasses.RemoteWrapper.GetFolderFromID(user, (request.ParentFolderId.Item as FolderIdType).Id);
            }
            // A parent counts as found only if it is neither null nor Empty; otherwise the
            // top-level branch runs.
            if (parentFolder != null && parentFolder != ZallaLio.RemoteInterface.DataClasses.Folder.Empty)
            {
                foreach (BaseFolderType folder in request.Folders)
                {
                    // Exact type check, so subclasses such as CalendarFolderType are handled by
                    // their own branch below.
                    if (folder.GetType() == typeof(FolderType))
                    {
                        // E.g. parent 'Inbox' and DisplayName 'Reports' give 'Inbox\\Reports';
                        // TrimStart removes the leading backslash a parent with an empty Path
                        // would leave.
                        string path = parentFolder.Path + "\\" + folder.DisplayName;
                        path = path.TrimStart('\\');
                        // The store receives the translated path, while the ID entry below is
                        // registered under the untranslated one.
                        string filteredPath = FolderNameTranslater.Translate(path);
                        try
                        {
                            HelperClasses.RemoteWrapper.AddFolder(user, user.EmailAddress, filteredPath, true);
                            FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            // Registers the new path in the ID table so the folder has an ID to
                            // return; the ID goes back without a ChangeKey.
                            string newFolderID = HelperClasses.RemoteWrapper.AddFolderIDEntry(user, path);
                            singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = newFolderID } } };
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                        }
                        catch (Exception)
                        {
                            FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                            singleMessage.ResponseClass = ResponseClassType.Error;
                            singleMessage.ResponseCode = ResponseCodeType.ErrorFolderExists;
                            singleMessage.MessageText = "Folder already exists";
                            singleMessage.DescriptiveLinkKey = 0;
                            singleMessage.DescriptiveLinkKeySpecified = true;
                            singleMessage.ResponseCodeSpecified = true;

                            string newFolderID = HelperClasses.RemoteWrapper.AddFolderIDEntry(user, path);
                            singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = newFolderID } } };

                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                        }
                    }

                    else if (folder.GetType() == typeof(CalendarFolderType))
                    {
                        // Format 'n' gives 32 hex digits without hyphens, so the '|' separator
                        // used in 'calendar*|id' can never occur inside the ID.
                        string calID = Guid.NewGuid().ToString("n");
                        // Fetching a calendar for the new ID and saving it back under that ID
                        // stores the new calendar; its Name is the ID itself, while the visible
                        // name lives in the view settings added below.
                        CalendarData calData = HelperClasses.RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, calID);
                        calData.Name = calID;
                        HelperClasses.RemoteWrapper.UpdateCalendarEvents(user, user.Domain, user.UserName, calID, calData, "Sync-EWS-CreateFolder", false);
                        UserMailSettingsData settings = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress);
                        // The folder's DisplayName becomes the view's FriendlyName, and a colour
                        // is taken from ColorFunctions.NextColor; neither default flag is set, so
                        // the new calendar never replaces the default one.
                        CalendarTaskViewSettings calView = new CalendarTaskViewSettings { Type = ZallaLio.Config.Sharing.ShareType.PersonalCalendar, UID = calID, FriendlyName = folder.DisplayName, CalendarViewColor = ColorFunctions.NextColor, ShowInCalendar = true, IsDefault = false, IsDefault2 = false };
                        settings.CalendarSettings.ViewSettings.Add(calView);
                        // Saving the settings is what makes the calendar appear in
                        // PersonalCalendar lists such as the one DoSyncFolderHierarchy walks.
                        HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Success;
                        singleMessage.ResponseCode = ResponseCodeType.NoError;
                        singleMessage.ResponseCodeSpecified = true;
                        // The ID entry for 'calendar*|id' is what later lets DoGetFolder,
                        // DoUpdateFolder and DoDeleteFolder find this calendar again from its ID.
                        string newFolderID = HelperClasses.RemoteWrapper.AddFolderIDEntry(user, "calendar*|" + calID);
                        singleMessage.Folders = new CalendarFolderType[] { new CalendarFolderType() { FolderId = new FolderIdType() { Id = newFolderID } } };
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                    }
                    else
                    {
                        // Any other folder class, such as contacts or tasks folders, cannot be
                        // created and is refused with an access-denied code.
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorCreateSubfolderAccessDenied;
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.MessageText = "Failed to create the subfolder -- access denied.";
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                    }
                }
            }
            else
            {
                // Parent not found: plain folders are created at the top level with DisplayName as
                // the whole path, without name translation and without the try/catch used above,
                // so an AddFolder failure escapes to the caller.
                foreach (BaseFolderType folder in request.Folders)
                {
                    if (folder.GetType() == typeof(FolderType))
                    {
                        string path = folder.DisplayName;
                        HelperClasses.RemoteWrapper.AddFolder(user, user.EmailAddress, path, true);
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Success;
                        singleMessage.ResponseCode = ResponseCodeType.NoError;
                        singleMessage.ResponseCodeSpecified = true;
                        string newFolderID = HelperClasses.RemoteWrapper.AddFolderIDEntry(user, path);
                        singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = newFolderID } } };
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                    }

                    else if (folder.GetType() == typeof(CalendarFolderType))
                    {
                        // Same calendar creation as in the branch above; calendars do not depend
                        // on a parent folder.
                        string calID = Guid.NewGuid().ToString("n");
                        CalendarData calData = HelperClasses.RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, calID);
                        calData.Name = calID;
                        HelperClasses.RemoteWrapper.UpdateCalendarEvents(user, user.Domain, user.UserName, calID, calData, "Sync-EWS-CreateFolder", false);
                        UserMailSettingsData settings = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress);
                        CalendarTaskViewSettings calView = new CalendarTaskViewSettings { Type = ZallaLio.Config.Sharing.ShareType.PersonalCalendar, UID = calID, FriendlyName = folder.DisplayName, CalendarViewColor = ColorFunctions.NextColor, ShowInCalendar = true, IsDefault = false, IsDefault2 = false };
                        settings.CalendarSettings.ViewSettings.Add(calView);
                        HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Success;
                        singleMessage.ResponseCode = ResponseCodeType.NoError;
                        singleMessage.ResponseCodeSpecified = true;
                        string newFolderID = HelperClasses.RemoteWrapper.AddFolderIDEntry(user, "calendar*|" + calID);
                        singleMessage.Folders = new CalendarFolderType[] { new CalendarFolderType() { FolderId = new FolderIdType() { Id = newFolderID } } };
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                    }
                    else
                    {
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.MessageText = "Error creating subfolder -- access denied";
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorCreateSubfolderAccessDenied;
                        singleMessage.ResponseCodeSpecified = true;
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                    }
                }
            }
            // Every requested folder has produced exactly one message, so the two lists line up.
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Applies each folder change. Real mail folders go through UpdateFolderProperties, where
        /// only a display-name change has an effect; pseudo paths starting with 'calendar*' go
        /// through UpdateCalendarFolderProperties; other pseudo folders are acknowledged without
        /// change; anything else is not found. Each change runs in its own try, so a failure turns
        /// into a not-found message for that change alone.
        /// </summary>
        public static UpdateFolderResponseType DoUpdateFolder(UpdateFolderType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            UpdateFolderResponseType response = new UpdateFolderResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            // Used only to resolve distinguished folder IDs in the changes.
            ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
            foreach (FolderChangeType change in request.FolderChanges)
            {
                // Starts as Folder.Empty so an unsupported item type counts as not found.
                ZallaLio.RemoteInterface.DataClasses.Folder targetFolder = ZallaLio.RemoteInterface.DataClasses.Folder.Empty;
                try
                {
                    if (change.Item.GetType() == typeof(DistinguishedFolderIdType))
                    {
                        targetFolder = GetFolderFromDistinguishedID((DistinguishedFolderIdType)change.Item, userFolders, user);
                    }
                    else if (change.Item.GetType() == typeof(FolderIdType))
                    {
                        targetFolder = HelperClasses.RemoteWrapper.GetFolderFromID(user, (change.Item as FolderIdType).Id);
                    }
                    if (targetFolder != null && targetFolder != ZallaLio.RemoteInterface.DataClasses.Folder.Empty)
                    {
                        // Read before UpdateFolderProperties runs, because a rename changes the
                        // folder's path.
                        string specifiedFolderID = HelperClasses.RemoteWrapper.GetFolderID(user, targetFolder.Path);
                        UpdateFolderProperties(change.Updates, targetFolder.Path, user);
                        FolderInfoResponseMessageType singleMessage;
                        singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Success;
                        singleMessage.ResponseCode = ResponseCodeType.NoError;
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = specifiedFolderID } } };
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                    }
                    else
                    {
                        // If the change named a distinguished folder that was not found, the 'as'
                        // cast yields null, reading Id throws, and the catch below reports the
                        // folder as not found.
                        string folderPath = HelperClasses.RemoteWrapper.GetFolderPathFromID(user, (change.Item as FolderIdType).Id);
                        // A '*' in the stored path marks a pseudo folder; a path without one that
                        // is not a mail folder counts as missing.
                        if (folderPath.Contains("*"))
                        {
                            // Covers both the default 'calendar*' and secondary 'calendar*|uid'
                            // paths; UpdateCalendarFolderProperties extracts the uid itself.
                            if (folderPath.StartsWithInvariant("calendar*"))
                            {
                                string specifiedFolderID = HelperClasses.RemoteWrapper.GetFolderID(user, folderPath);
                                UpdateCalendarFolderProperties(change.Updates, user, folderPath);
                                FolderInfoResponseMessageType singleMessage;
                                singleMessage = new FolderInfoResponseMessageType();
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseCodeSpecified = true;
                                singleMessage.Folders = new FolderType[] { new CalendarFolderType { FolderId = new FolderIdType() { Id = specifiedFolderID } } };
                                messageCollection.Add(singleMessage);
                                itemsElementCollection.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                            }
                            else
                            {
                                // Changes to other pseudo folders, such as tasks or contacts, are
                                // not applied, but success is returned with the original ID.
                                FolderInfoResponseMessageType singleMessage;
                                singleMessage = new FolderInfoResponseMessageType();
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseCodeSpecified = true;
                                singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = (change.Item as FolderIdType).Id } } };
                                messageCollection.Add(singleMessage);
                                itemsElementCollection.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                            }
                        }
                        else
                        {
                            FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                            singleMessage.ResponseClass = ResponseClassType.Error;
                            singleMessage.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.MessageText = "The specified folder was not found in the store.";
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                        }
                    }

                }
                catch
                {
                    FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                    singleMessage.ResponseClass = ResponseClassType.Error;
                    singleMessage.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                    singleMessage.ResponseCodeSpecified = true;
                    singleMessage.MessageText = "The specified folder was not found in the store.";
                    messageCollection.Add(singleMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                }
            }
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Deletes each requested folder. Secondary calendars, identified by a 'calendar*|uid'
        /// path, are removed from calendar storage, settings and the ID table; other IDs are
        /// treated as store folders. Distinguished folders are refused.
        /// </summary>
        public static DeleteFolderResponseType DoDeleteFolder(DeleteFolderType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            DeleteFolderResponseType response = new DeleteFolderResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            foreach (BaseFolderIdType deleteID in request.FolderIds)
            {
                if (deleteID.GetType() == typeof(FolderIdType))
                {
                    // The stored path decides the kind of folder; only paths containing '|', i.e.
                    // secondary calendars, take the calendar branch, while plain 'calendar*' goes
                    // to the branch below.
                    string folderPath = HelperClasses.RemoteWrapper.GetFolderPathFromID(user, (deleteID as FolderIdType).Id);
                    if (folderPath.StartsWithInvariant("calendar*|"))
                    {
                        // E.g. 'calendar*|abc' gives uid 'abc'.
                        string uid = folderPath.Split('|')[1];
                        UserMailSettingsData settings = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress);
                        // Deletion needs a matching PersonalCalendar view; without one nothing is
                        // changed and an error is returned.
                        CalendarTaskViewSettings personalCalView = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar && p.UID == uid);
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        if (personalCalView != null)
                        {
                            // Calendar data goes first, then the view setting is removed and
                            // saved, and finally the ID entry is dropped so the ID no longer
                            // resolves.
                            HelperClasses.Users.UserCache.RemoveUsersCalendar(user, user.Domain, user.UserName, uid);
                            settings.CalendarSettings.ViewSettings.Remove(personalCalView);
                            HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
                            HelperClasses.RemoteWrapper.RemoveFolderIDEntry(user, folderPath);
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                        }
                        else
                        {
                            singleMessage.ResponseClass = ResponseClassType.Error;
                            singleMessage.ResponseCode = ResponseCodeType.ErrorDeleteItemsFailed;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.MessageText = "Failed to delete the specified calendar.";
                        }
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.DeleteFolderResponseMessage);
                    }
                    else
                    {
                        // Fetched outside the try; reading Path inside the try means a null folder
                        // is reported by the catch as a failed delete.
                        ZallaLio.RemoteInterface.DataClasses.Folder folderToDelete = HelperClasses.RemoteWrapper.GetFolderFromID(user, (deleteID as FolderIdType).Id);
                        try
                        {
                            // The folder is deleted before its ID entry is removed; a failure in
                            // either lands in the catch.
                            HelperClasses.RemoteWrapper.DeleteFolder(user, user.EmailAddress, folderToDelete.Path, true);
                            ResponseMessageType singleMessage = new ResponseMessageType();
                            HelperClasses.RemoteWrapper.RemoveFolderIDEntry(user, folderToDelete.Path);
                            singleMessage.ResponseClass = ResponseClassType.Success;
                            singleMessage.ResponseCode = ResponseCodeType.NoError;
                            singleMessage.ResponseCodeSpecified = true;
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.DeleteFolderResponseMessage);
                        }
                        catch
                        {
                            ResponseMessageType singleMessage = new ResponseMessageType();
                            singleMessage.ResponseClass = ResponseClassType.Error;
                            singleMessage.ResponseCode = ResponseCodeType.ErrorDeleteItemsFailed;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.MessageText = "Failed to delete the specified folder.";
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.DeleteFolderResponseMessage);
                        }
                    }
                }
                else if (deleteID.GetType() == typeof(DistinguishedFolderIdType))
                {
                    // Distinguished folders cannot be deleted; they are refused before any lookup.
                    FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                    singleMessage.ResponseClass = ResponseClassType.Error;
                    singleMessage.ResponseCode = ResponseCodeType.ErrorDeleteDistinguishedFolder;
                    singleMessage.ResponseCodeSpecified = true;
                    singleMessage.MessageText = "Cannot delete distinguished folder.";
                    messageCollection.Add(singleMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.DeleteFolderResponseMessage);
                }
            }
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Moves folders by renaming them to a path under the destination folder. The destination
        /// is resolved once; if it cannot be found the whole request gets a single
        /// ErrorToFolderNotFound message. Each moved folder keeps its ID because the ID entry is
        /// repointed to the new path.
        /// </summary>
        public static MoveFolderResponseType DoMoveFolder(MoveFolderType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            MoveFolderResponseType response = new MoveFolderResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            // Starts null so an unsupported destination ID type counts as not found.
            ZallaLio.RemoteInterface.DataClasses.Folder targetFolder = null;
            if (request.ToFolderId.Item.GetType() == typeof(FolderIdType))
            {
                targetFolder = HelperClasses.RemoteWrapper.GetFolderFromID(user, (request.ToFolderId.Item as FolderIdType).Id);
            }
            else if (request.ToFolderId.Item.GetType() == typeof(DistinguishedFolderIdType))
            {
                // Loaded only when the destination is distinguished, since only
                // GetFolderFromDistinguishedID needs it.
                ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
                targetFolder = GetFolderFromDistinguishedID((DistinguishedFolderIdType)request.ToFolderId.Item, userFolders, user);
            }
            // With no destination a single error message is returned for the whole request, not
            // one per folder.
            if (targetFolder == null)
            {
                FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                singleMessage.ResponseClass = ResponseClassType.Error;
                singleMessage.ResponseCode = ResponseCodeType.ErrorToFolderNotFound;
                singleMessage.ResponseCodeSpecified = true;
                singleMessage.MessageText = "The specified to folder was not found in the store.";
                messageCollection.Add(singleMessage);
                itemsElementCollection.Add(ItemsChoiceType4.MoveFolderResponseMessage);
            }
            else
            {
                foreach (BaseFolderIdType moveFolder in request.FolderIds)
                {
                    if (moveFolder.GetType() == typeof(FolderIdType))
                    {
                        ZallaLio.RemoteInterface.DataClasses.Folder actualFolderToMove = HelperClasses.RemoteWrapper.GetFolderFromID(user, (moveFolder as FolderIdType).Id);
                        // A folder ID that resolves to nothing gets its own not-found message; the
                        // other folders are still moved.
                        if (actualFolderToMove == null)
                        {
                            FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                            singleMessage.ResponseClass = ResponseClassType.Error;
                            singleMessage.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                            singleMessage.ResponseCodeSpecified = true;
                            singleMessage.MessageText = "The specified folder was not found in the store.";
                            messageCollection.Add(singleMessage);
                            itemsElementCollection.Add(ItemsChoiceType4.MoveFolderResponseMessage);
                        }
                        else
                        {
                            try
                            {
                                // CreateNewFolderPath combines the destination path with the moved
                                // folder's path to form the folder's new full path.
                                string newName = ExchangeHelpers.CreateNewFolderPath(targetFolder.Path, actualFolderToMove.Path);
                                HelperClasses.RemoteWrapper.RenameFolder(user, user.EmailAddress, actualFolderToMove.Path, newName);
                                // Must run after the rename so the client's ID now points at the
                                // new path; this is why the ID sent by the client can be returned
                                // unchanged.
                                HelperClasses.RemoteWrapper.UpdateFolderIDPath(user, actualFolderToMove.Path, newName);
                                FolderInfoResponseMessageType singleMessage;
                                singleMessage = new FolderInfoResponseMessageType();
                                singleMessage.ResponseClass = ResponseClassType.Success;
                                singleMessage.ResponseCode = ResponseCodeType.NoError;
                                singleMessage.ResponseCodeSpecified = true;
                                // ChangeKey is the encoded current time, as everywhere in this
                                // class, so it differs on every call.
                                singleMessage.Folders = new FolderType[] { new FolderType { FolderId = new FolderIdType() { Id = (moveFolder as FolderIdType).Id, ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) } } };
                                messageCollection.Add(singleMessage);
                                itemsElementCollection.Add(ItemsChoiceType4.MoveFolderResponseMessage);
                            }
                            catch (Exception move)
                            {
                                HelperClasses.Misc.Utility.AddEWSLog("Exception: " + move.Message + "\r\n" + move.StackTrace);
                                FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                                singleMessage.ResponseClass = ResponseClassType.Error;
                                singleMessage.ResponseCode = ResponseCodeType.ErrorMoveCopyFailed;
                                singleMessage.ResponseCodeSpecified = true;
                                singleMessage.MessageText = "Failed to move the specified folder.";
                                messageCollection.Add(singleMessage);
                                itemsElementCollection.Add(ItemsChoiceType4.MoveFolderResponseMessage);
                            }
                        }
                    }
                    else if (moveFolder.GetType() == typeof(DistinguishedFolderIdType))
                    {
                        // Distinguished folders cannot be moved.
                        FolderInfoResponseMessageType singleMessage = new FolderInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorMoveDistinguishedFolder;
                        singleMessage.ResponseCodeSpecified = true;
                        singleMessage.MessageText = "Cannot move distinguished folder.";
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.MoveFolderResponseMessage);
                    }
                }
            }
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Reads the user's auto-responder and maps it to out-of-office settings. The request's
        /// content is not used, and neither request nor response is logged.
        /// </summary>
        public static GetUserOofSettingsResponse DoGetUserOofSettings(GetUserOofSettingsRequest request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            GetUserOofSettingsResponse response = new GetUserOofSettingsResponse();
            response.OofSettings = new UserOofSettings();
            response.OofSettings.Duration = new Duration();
            ZallaLio.Config.UserSettings.AutoResponder settings = HelperClasses.RemoteWrapper.GetUsersAutoResponseSettings(user, user.EmailAddress);
            // Mapping: disabled gives Disabled; enabled with a date range gives Scheduled; enabled
            // without one gives Enabled.
            if (!settings.Enabled)
            {
                response.OofSettings.OofState = OofState.Disabled;
            }
            else if (settings.UseActiveDateRange)
            {
                response.OofSettings.OofState = OofState.Scheduled;
            }
            else
            {
                response.OofSettings.OofState = OofState.Enabled;
            }
            // The audience is always reported as All; the auto-responder has no separate internal
            // and external recipients.
            response.OofSettings.ExternalAudience = ExternalAudience.All;
            // The stored dates are returned whatever the state, even when no date range is in use.
            response.OofSettings.Duration.StartTime = settings.StartDateUtc;
            response.OofSettings.Duration.EndTime = settings.EndDateUtc;
            // The store keeps one HTML body, so internal and external replies are the same
            // plain-text conversion; a null body becomes an empty string first.
            response.OofSettings.ExternalReply = new ReplyBody { Message = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(settings.Body ?? "") };
            response.OofSettings.InternalReply = new ReplyBody { Message = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(settings.Body ?? "") };
            // Reports All when the auto-responder is on and None when it is off.
            response.AllowExternalOof = settings.Enabled ? ExternalAudience.All : ExternalAudience.None;
            response.AllowExternalOofSpecified = true;
            response.ResponseMessage = new ResponseMessageType { ResponseCode = ResponseCodeType.NoError, ResponseClass = ResponseClassType.Success, ResponseCodeSpecified = true };
            return response;
        }

        /// <summary>
        /// Stores out-of-office settings as the user's auto-responder. A new AutoResponder is built
        /// each time, so fields not set here take their defaults and replace whatever was stored.
        /// </summary>
        public static SetUserOofSettingsResponse DoSetUserOofSettings(SetUserOofSettingsRequest request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            SetUserOofSettingsResponse response = new SetUserOofSettingsResponse();
            response.ResponseMessage = new ResponseMessageType();
            ZallaLio.Config.UserSettings.AutoResponder settings = new ZallaLio.Config.UserSettings.AutoResponder();
            // The subject is always 'Out of Office'; the request cannot change it.
            settings.Subject = "Out of Office";
            // Only the external reply is stored; the internal reply in the request is ignored.
            settings.Body = request.UserOofSettings.ExternalReply.Message;
            // Both Enabled and Scheduled turn the auto-responder on; only Disabled turns it off.
            settings.Enabled = request.UserOofSettings.OofState == OofState.Enabled || request.UserOofSettings.OofState == OofState.Scheduled;
            // E.g. state Enabled gives dates MinValue and MaxValue and no active range; state
            // Scheduled copies Duration's start and end and sets UseActiveDateRange.
            settings.StartDateUtc = request.UserOofSettings.OofState == OofState.Scheduled ? request.UserOofSettings.Duration.StartTime : DateTime.MinValue;
            settings.EndDateUtc = request.UserOofSettings.OofState == OofState.Scheduled ? request.UserOofSettings.Duration.EndTime : DateTime.MaxValue;
            settings.UseActiveDateRange = request.UserOofSettings.OofState == OofState.Scheduled;
            HelperClasses.RemoteWrapper.SetUsersAutoResponseSettings(user, user.EmailAddress, settings);
            response.ResponseMessage.ResponseClass = ResponseClassType.Success;
            response.ResponseMessage.ResponseCode = ResponseCodeType.NoError;
            response.ResponseMessage.ResponseCodeSpecified = true;
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Builds free/busy views for each requested mailbox over the request's time window. Events
        /// come from GetTimes and are shown as busy, with subject and location only when the caller
        /// may see details. A lookup failure for one mailbox gives ErrorNoFreeBusyAccess for that
        /// mailbox alone.
        /// </summary>
        public static GetUserAvailabilityResponseType DoGetUserAvailability(GetUserAvailabilityRequestType request)
        {
            UserData user;
            // Unlike most handlers, no CatchReturnNull is called before returning null.
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user)) return null;
            ExchangeHelpers.AddLog(user, request);
            GetUserAvailabilityResponseType response = new GetUserAvailabilityResponseType();
            List<FreeBusyResponseType> responses = new List<FreeBusyResponseType>();
            // The time window is passed unchanged to GetTimes for every mailbox.
            DateTime startdate = request.FreeBusyViewOptions.TimeWindow.StartTime;
            DateTime enddate = request.FreeBusyViewOptions.TimeWindow.EndTime;
            foreach (MailboxData mailbox in request.MailboxDataArray)
            {
                FreeBusyResponseType message = new FreeBusyResponseType();
                // A mailbox with ExcludeConflicts set still gets an entry in the response array,
                // but that entry has no view and no response message.
                if (!mailbox.ExcludeConflictsSpecified || !mailbox.ExcludeConflicts)
                {

                    try
                    {
                        // Looks the mailbox up by address as seen by the calling user; null or
                        // Empty means no free/busy access.
                        UserData actualUser = HelperClasses.RemoteWrapper.GetUser(user, mailbox.Email.Address);
                        if (actualUser != null && actualUser != ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                        {
                            // Details are visible for the caller's own mailbox, or for a mailbox
                            // in the same domain whose owner shares a calendar with the caller at
                            // Read access or better.
                            bool canSeeDetails = actualUser.EmailAddress.EqualsInvariant(user.EmailAddress)
                                || (actualUser.Domain.EqualsInvariant(user.Domain)
                                    && HelperClasses.RemoteWrapper.GetSharesAvailableToUser(user).Any(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar && s.OwnerUsername.EqualsInvariant(actualUser.UserName) && s.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read));
                            List<CalendarEvent> timeSlots = new List<CalendarEvent>();
                            message.FreeBusyView = new FreeBusyView();
                            message.FreeBusyView.FreeBusyViewType = FreeBusyViewType.FreeBusy;
                            // GetTimes returns events from the owner's default calendar, cut to
                            // the window.
                            foreach (EvbeDex.Standards.Calendaring.Event time in GetTimes(actualUser.UserName, actualUser.Domain, startdate, enddate, user))
                            {
                                bool saveEvent = true;
                                // Looks for the mailbox owner among attendees: if found with a
                                // status other than NEEDS-ACTION, such as ACCEPTED, the event is
                                // kept; if found with no status or NEEDS-ACTION it is dropped; an
                                // event where the owner is not an attendee is kept.
                                foreach (Attendee attend in time.AttendeeList)
                                {
                                    if (attend.AddressStripped.EqualsInvariant(actualUser.EmailAddress))
                                    {
                                        if (attend.ParticipationStatus.HasValue() && !attend.ParticipationStatus.EqualsInvariant("NEEDS-ACTION"))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            saveEvent = false;
                                            break;
                                        }
                                    }
                                }
                                if (saveEvent)
                                {
                                    CalendarEvent evnt = new CalendarEvent();
                                    // Every kept event is reported as Busy; tentative or
                                    // out-of-office states are not distinguished.
                                    evnt.BusyType = LegacyFreeBusyType.Busy;
                                    evnt.CalendarEventDetails = new CalendarEventDetails();
                                    // A new GUID per slot, so IDs differ between calls for the
                                    // same event.
                                    evnt.CalendarEventDetails.ID = Guid.NewGuid().ToString();
                                    evnt.CalendarEventDetails.IsMeeting = true;
                                    // Without detail rights, subject and location stay unset and
                                    // the client sees only the busy block.
                                    if (canSeeDetails)
                                    {
                                        evnt.CalendarEventDetails.Location = time.Location;
                                        evnt.CalendarEventDetails.Subject = time.Summary;
                                    }
                                    // These flags are fixed values, not read from the event.
                                    evnt.CalendarEventDetails.IsPrivate = true;
                                    evnt.CalendarEventDetails.IsRecurring = false;
                                    evnt.CalendarEventDetails.IsReminderSet = true;
                                    evnt.EndTime = time.DateEnd.Date; //Some invitee's time didnt work, so were just doing all day
                                    evnt.StartTime = time.DateStart.Date;
                                    timeSlots.Add(evnt);
                                }
                            }
                            message.FreeBusyView.CalendarEventArray = timeSlots.ToArray();
                            message.ResponseMessage = new ResponseMessageType { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError, ResponseCodeSpecified = true };
                        }
                        else
                        {
                            message.ResponseMessage = new ResponseMessageType { ResponseCode = ResponseCodeType.ErrorNoFreeBusyAccess, ResponseCodeSpecified = true, ResponseClass = ResponseClassType.Error };
                        }
                    }
                    catch
                    {
                        message.ResponseMessage = new ResponseMessageType { ResponseCode = ResponseCodeType.ErrorNoFreeBusyAccess, ResponseCodeSpecified = true, ResponseClass = ResponseClassType.Error };
                    }
                }
                responses.Add(message);
            }
            response.FreeBusyResponseArray = responses.ToArray();
            return response;
        }

        /// <summary>
        /// Resolves the request's unresolved entry through ExchangeHelpers.ResolveNames and returns
        /// the matches as SMTP mailboxes, optionally with a minimal contact. No match gives
        /// ErrorNameResolutionNoResults.
        /// </summary>
        public static ResolveNamesResponseType DoResolveNames(ResolveNamesType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            ResolveNamesResponseType response = new ResolveNamesResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            ResolveNamesResponseMessageType singleMessage = new ResolveNamesResponseMessageType();

            // ResolveNames is handed the raw entry and the caller, and returns the matching
            // addresses with display names.
            List<BasicUserEmailData> foundEmails = ExchangeHelpers.ResolveNames(request.UnresolvedEntry, user);

            // Any match returns from inside this block; the code after it only runs when nothing
            // was found.
            if (foundEmails.Count > 0)
            {
                singleMessage.ResolutionSet = new ArrayOfResolutionType();
                // The total is the full match count, which can be higher than the number of
                // resolutions returned after the cap below.
                singleMessage.ResolutionSet.TotalItemsInView = foundEmails.Count;
                singleMessage.ResolutionSet.TotalItemsInViewSpecified = true;
                singleMessage.ResolutionSet.IncludesLastItemInRange = true;
                singleMessage.ResolutionSet.IncludesLastItemInRangeSpecified = true;
                List<ResolutionType> resolutionSet = new List<ResolutionType>();
                foreach (BasicUserEmailData found in foundEmails)
                {

                    ResolutionType singleEntry = new ResolutionType();
                    singleEntry.Mailbox = new EmailAddressType();
                    // Addresses are trimmed because they are returned both as the mailbox and,
                    // with full contact data, as the first e-mail entry.
                    singleEntry.Mailbox.EmailAddress = found.EmailAddress.Trim();
                    singleEntry.Mailbox.RoutingType = "SMTP";
                    singleEntry.Mailbox.MailboxType = MailboxTypeType.Mailbox;
                    singleEntry.Mailbox.Name = found.DisplayAs;
                    singleEntry.Mailbox.MailboxTypeSpecified = true;
                    // Full contact data adds only a display name, one e-mail address and a fixed
                    // ContactSource; no other contact fields are filled.
                    if (request.ReturnFullContactData)
                    {
                        singleEntry.Contact = new ContactItemType();
                        if (!String.IsNullOrEmpty(found.DisplayAs))
                        {
                            singleEntry.Contact.DisplayName = found.DisplayAs.Trim();
                        }

                        singleEntry.Contact.EmailAddresses = new EmailAddressDictionaryEntryType[1];
                        singleEntry.Contact.EmailAddresses[0] = new EmailAddressDictionaryEntryType { Key = EmailAddressKeyType.EmailAddress1, Value = found.EmailAddress.Trim() };
                        singleEntry.Contact.ContactSource = ContactSourceType.ActiveDirectory;
                        singleEntry.Contact.ContactSourceSpecified = true;
                    }
                    resolutionSet.Add(singleEntry);
                    // The check follows the add, so the loop stops after the 101st entry: at most
                    // 101 resolutions are returned.
                    if (resolutionSet.Count > 100)
                    {
                        break;
                    }
                }
                singleMessage.ResolutionSet.Resolution = resolutionSet.ToArray();
                singleMessage.ResponseClass = ResponseClassType.Success;
                singleMessage.ResponseCode = ResponseCodeType.NoError;
                singleMessage.ResponseCodeSpecified = true;
                messageCollection.Add(singleMessage);
                itemsElementCollection.Add(ItemsChoiceType4.ResolveNamesResponseMessage);

                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            // No matches: the error message carries DescriptiveLinkKey 0 and no resolution set.
            singleMessage.ResponseClass = ResponseClassType.Error;
            singleMessage.ResponseCode = ResponseCodeType.ErrorNameResolutionNoResults;
            singleMessage.ResponseCodeSpecified = true;
            singleMessage.DescriptiveLinkKey = 0;
            singleMessage.DescriptiveLinkKeySpecified = true;
            messageCollection.Add(singleMessage);
            itemsElementCollection.Add(ItemsChoiceType4.ResolveNamesResponseMessage);
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Creates event subscriptions. Pull subscriptions are registered through RemoteWrapper
        /// with the chosen folder IDs, an event-type flag value and the timeout, and return a
        /// watermark. Push subscriptions are refused. Streaming subscriptions get a new ID only
        /// when Global.EnableEwsStreamingEvents is set. Any other request type returns null.
        /// </summary>
        public static SubscribeResponseType DoSubscribe(SubscribeType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            SubscribeResponseType response = new SubscribeResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            //Craft subscription
            if (request.Item.GetType() == typeof(PullSubscriptionRequestType))
            {
                // Needed to turn distinguished folder IDs into folder paths and then IDs.
                ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders = HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress);
                PullSubscriptionRequestType pullRequest = request.Item as PullSubscriptionRequestType;
                //Calculate event types
                NotificationEventTypeType combinedEventType = NotificationEventTypeType.CopiedEvent;
                // The requested event types are OR-ed into one flag value, starting from
                // CopiedEvent, and passed on as an int.
                foreach (NotificationEventTypeType eventType in pullRequest.EventTypes)
                {
                    combinedEventType |= eventType;
                }
                //Calculate subbed folders IDs
                List<string> folderIDs = new List<string>();
                foreach (BaseFolderIdType id in request.Item.FolderIds)
                {
                    if (id.GetType() == typeof(DistinguishedFolderIdType))
                    {
                        // Mail folders found by distinguished ID are subscribed through the ID of
                        // their path.
                        ZallaLio.RemoteInterface.DataClasses.Folder distinguishedFolder = GetFolderFromDistinguishedID(id as DistinguishedFolderIdType, userFolders, user);
                        DistinguishedFolderIdNameType distinguishedName = (id as DistinguishedFolderIdType).Id;
                        if (distinguishedFolder != null)
                        {
                            folderIDs.Add(HelperClasses.RemoteWrapper.GetFolderID(user, distinguishedFolder.Path));
                        }
                        else if (distinguishedName == DistinguishedFolderIdNameType.calendar || distinguishedName == DistinguishedFolderIdNameType.contacts || distinguishedName == DistinguishedFolderIdNameType.tasks || distinguishedName == DistinguishedFolderIdNameType.notes)
                        {
                            // Calendar, contacts, tasks and notes have no store folder, so the
                            // enum name plus '*' gives the pseudo path, e.g. calendar becomes
                            // 'calendar*', whose ID is then looked up.
                            folderIDs.Add(HelperClasses.RemoteWrapper.GetFolderID(user, distinguishedName.ToString() + "*"));
                        }
                    }
                    else if (id.GetType() == typeof(FolderIdType))
                    {
                        FolderIdType currentFolder = id as FolderIdType;
                        // Plain folder IDs are subscribed as given, without checking that they
                        // resolve.
                        folderIDs.Add(currentFolder.Id);
                    }
                }
                //Subscribe them
                string subscriptionID = HelperClasses.RemoteWrapper.SubscribeEWSEvents(user, (request.Item.SubscribeToAllFolders ? HelperClasses.RemoteWrapper.GetAllFolderIDS(user) : folderIDs.ToArray()), (int)combinedEventType, ((PullSubscriptionRequestType)request.Item).Timeout);

                // The watermark is the encoded current time, the same format DoGetEvents decodes
                // and parses.
                SubscribeResponseMessageType responseMessage = new SubscribeResponseMessageType { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError, ResponseCodeSpecified = true, SubscriptionId = subscriptionID, Watermark = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
                messageCollection.Add(responseMessage);
                itemsElementCollection.Add(ItemsChoiceType4.SubscribeResponseMessage);
                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            if (request.Item.GetType() == typeof(PushSubscriptionRequestType))
            {
                // Push subscriptions are not supported and always get
                // ErrorInvalidSubscriptionRequest.
                SubscribeResponseMessageType responseMessage = new SubscribeResponseMessageType { ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorInvalidSubscriptionRequest, ResponseCodeSpecified = true };
                messageCollection.Add(responseMessage);
                itemsElementCollection.Add(ItemsChoiceType4.SubscribeResponseMessage);
                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            if (request.Item.GetType() == typeof(StreamingSubscriptionRequestType))
            {
                if (Global.EnableEwsStreamingEvents)
                {
                    //Create subscription ID
                    string subscriptionID = Convert.ToBase64String(Encoding.ASCII.GetBytes(Guid.NewGuid().ToString()));

                    SubscribeResponseMessageType responseMessage = new SubscribeResponseMessageType { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError, ResponseCodeSpecified = true, SubscriptionId = subscriptionID };
                    messageCollection.Add(responseMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.SubscribeResponseMessage);
                    response.ResponseMessages.Items = messageCollection.ToArray();
                    response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                }
                else
                {
                    // With streaming events disabled the request is refused like a push
                    // subscription.
                    SubscribeResponseMessageType responseMessage = new SubscribeResponseMessageType { ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorInvalidSubscriptionRequest, ResponseCodeSpecified = true };
                    messageCollection.Add(responseMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.SubscribeResponseMessage);
                    response.ResponseMessages.Items = messageCollection.ToArray();
                    response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                    ExchangeHelpers.AddLog(user, response);
                    return response;
                }

                return response;
            }

            // Reached only for a subscription type not handled above.
            ExchangeHelpers.CatchReturnNull();
            return null;
        }

        /// <summary>
        /// Removes a subscription through RemoteWrapper; a false result is reported as
        /// ErrorSubscriptionNotFound.
        /// </summary>
        public static UnsubscribeResponseType DoUnsubscribe(UnsubscribeType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            ExchangeHelpers.AddLog(user, request);
            UnsubscribeResponseType response = new UnsubscribeResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            if (HelperClasses.RemoteWrapper.UnsubscribeEWSEvents(user, request.SubscriptionId))
            {
                ResponseMessageType responseMessage = new ResponseMessageType { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError, ResponseCodeSpecified = true };
                messageCollection.Add(responseMessage);
                itemsElementCollection.Add(ItemsChoiceType4.UnsubscribeResponseMessage);
                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            ResponseMessageType errorResponseMessage = new ResponseMessageType { MessageText = "The specified subscription was not found.", ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorSubscriptionNotFound, ResponseCodeSpecified = true };
            messageCollection.Add(errorResponseMessage);
            itemsElementCollection.Add(ItemsChoiceType4.UnsubscribeResponseMessage);
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Answers a streaming-events call with a connection status of OK and no notifications or
        /// failed subscription IDs; the subscription IDs in the request are not read. Any exception
        /// returns null.
        /// </summary>
        public static GetStreamingEventsResponseType DoGetStreamingEvents(GetStreamingEventsType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user)) return null;

            try
            {
                ExchangeHelpers.AddLog(user, request);

                GetStreamingEventsResponseType response = new GetStreamingEventsResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();

                List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
                List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();

                GetStreamingEventsResponseMessageType responseMessage = new GetStreamingEventsResponseMessageType
                {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    ConnectionStatus = ConnectionStatusType.OK,
                    ConnectionStatusSpecified = true,
                    ErrorSubscriptionIds = new string[] { },
                    Notifications = new NotificationType[] { }
                };

                messageCollection.Add(responseMessage);
                itemsElementCollection.Add(ItemsChoiceType4.GetStreamingEventsResponseMessage);

                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();

                return response;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Polls a pull subscription: for each subscribed folder it checks whether anything changed
        /// since the request's watermark and, if so, adds a ModifiedEvent for that folder. No
        /// changes at all yield a single status event carrying the new watermark. Any exception
        /// returns null after a debug log entry.
        /// </summary>
        public static GetEventsResponseType DoGetEvents(GetEventsType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }

            try
            {
                ExchangeHelpers.AddLog(user, request);

                // Decodes the watermark for the debug line only; the value actually used is parsed
                // again below.
                AddDebugLog(user.EmailAddress + "- Called Get Events with watermark " + ExchangeHelpers.DecodeFrom64(request.Watermark));

                GetEventsResponseType response = new GetEventsResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();
                List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
                List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
                List<BaseNotificationEventType> eventCollection = new List<BaseNotificationEventType>();
                List<ItemsChoiceType> eventItemsElementCollection = new List<ItemsChoiceType>();
                // Caches the item modifications per mailbox address so each mailbox is read once
                // per call; the caller's mailbox is loaded up front and shared owners' mailboxes
                // on first use.
                Dictionary<string, List<ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModification>> cachedUserEvents = new Dictionary<string, List<ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModification>>();

                // A watermark that does not decode or parse throws here and ends in the catch
                // below.
                DateTime watermark = DateTime.Parse(ExchangeHelpers.DecodeFrom64(request.Watermark));
                // Every event in this reply carries the same new watermark, the encoded time of
                // this call.
                string newWaterMark = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture));
                // Each entry is used as a folder path: it is compared with pseudo names below and
                // passed to GetFolderID to get the ID reported in the event.
                string[] subscribedFolders = HelperClasses.RemoteWrapper.GetEWSSubscriptionFolders(user, request.SubscriptionId);
                cachedUserEvents.Add(user.EmailAddress, HelperClasses.RemoteWrapper.GetModificationEWSMessages(user, user.EmailAddress, watermark));

                foreach (string folderID in subscribedFolders)
                {
                    string folderPath;
                    string userEmail = user.EmailAddress;

                    // Empty entries are skipped and add no event.
                    if (!String.IsNullOrEmpty(folderID))
                    {
                        folderPath = folderID;
                        // A shared folder path such as 'publicfoldersroot*\\owner|Inbox' switches
                        // the mailbox to 'owner@' plus the caller's domain and the folder path to
                        // 'Inbox'.
                        if (folderPath.StartsWith("publicfoldersroot*\\"))
                        {
                            string[] tokens = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                            userEmail = tokens[0] + "@" + user.Domain;
                            folderPath = tokens[1];
                            if (!cachedUserEvents.ContainsKey(userEmail))
                            {
                                cachedUserEvents.Add(userEmail, HelperClasses.RemoteWrapper.GetModificationEWSMessages(user, userEmail, watermark));
                            }
                        }

                        // Paths without '*' are mail folders: the folder's last-modified time is
                        // checked first, and only if it is not newer than the watermark are the
                        // cached item modifications searched for this folder.
                        if (!folderPath.Contains('*'))
                        {
                            if (HelperClasses.RemoteWrapper.GetLastModifiedUTC(user, userEmail, folderPath) > watermark)
                            {
                                // Every event carries the same item ID, the encoded Guid.Empty, so
                                // the client learns which folder changed but not which item.
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                            else
                            {
                                AddDebugLog(user.EmailAddress + "- " + folderID + " event count = " + cachedUserEvents[userEmail].Count(m => HelperClasses.RemoteWrapper.GetFolderPathFromID(user, m.FolderID).EqualsInvariant(folderPath)));
                                // Each cached modification's folder ID is turned back into a path
                                // and compared with this folder's path; one match is enough for an
                                // event.
                                if (cachedUserEvents.ContainsKey(userEmail) && cachedUserEvents[userEmail].Count(m => HelperClasses.RemoteWrapper.GetFolderPathFromID(user, m.FolderID).EqualsInvariant(folderPath)) > 0)
                                {
                                    ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                    eventCollection.Add(modEvent);
                                    eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                                }
                            }
                        }
                        else if (folderPath.EqualsInvariant("contacts*"))
                        {
                            // Contacts count as changed if there are deletions or address-book
                            // modifications since the watermark.
                            if ((HelperClasses.RemoteWrapper.GetEWSContactDeletions(user, userEmail, watermark).Count + HelperClasses.RemoteWrapper.GetAddressBookModifications(user, userEmail, watermark).Count) > 0)
                            {
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                        }
                        else if (folderPath.EqualsInvariant("msgfolderroot*"))
                        {
                            // The message-folder root reports hierarchy changes, taken from the
                            // same folder events DoSyncFolderHierarchy uses.
                            List<ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSFolderModification> listChanges = HelperClasses.RemoteWrapper.GetEWSFolderEvents(user, watermark);
                            if (listChanges != null && listChanges.Count > 0)
                            {
                                // Here the event's item is a FolderIdType instead of an
                                // ItemIdType, since the change is to the folder tree.
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new FolderIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                        }
                        else if (folderPath.EqualsInvariant("tasks*"))
                        {
                            // Task deletions and task modifications are checked separately, so the
                            // tasks folder can get two events in one reply.
                            if (HelperClasses.RemoteWrapper.GetEWSTaskDeletions(user, userEmail, watermark).Count > 0)
                            {
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                            // Tasks are read by the mailbox's local part, e.g. 'owner' from
                            // 'owner@domain'.
                            TaskData tasks = HelperClasses.RemoteWrapper.GetTasks(user, user.Domain, userEmail.Split('@')[0], "");
                            if (tasks != null)
                            {
                                if (tasks.Events.Clone().Any(task => task.LastModifiedUTC > watermark))
                                {
                                    ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                    eventCollection.Add(modEvent);
                                    eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                                }
                            }
                        }
                        else if (folderPath.StartsWithInvariant("calendar*"))
                        {
                            if (HelperClasses.RemoteWrapper.GetEWSAppointmentDeletions(user, userEmail, watermark).Count > 0)
                            {
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }

                            // Secondary calendars carry their uid after '|'; the default calendar
                            // uses an empty uid.
                            string uid = folderPath.IndexOf('|') > -1 ? folderPath.Split('|')[1] : "";
                            // As with tasks, deletions and modified events each add their own
                            // event for the folder.
                            CalendarData calendar = HelperClasses.RemoteWrapper.GetCalendarEvents(user, user.Domain, userEmail.Split('@')[0], uid);
                            if (calendar != null)
                            {
                                if (calendar.Events.Cast<ZallaLio.Config.Calendaring.CalendarEventData>().Any(evnt => evnt.LastModifiedUTC > watermark))
                                {
                                    ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                    eventCollection.Add(modEvent);
                                    eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                                }
                            }
                        }
                        else if (folderPath.EqualsInvariant("notes*"))
                        {
                            if (HelperClasses.RemoteWrapper.GetEWSNoteDeletions(user, userEmail, watermark).Count > 0)
                            {
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                            // Notes are read from the caller's own mailbox, and any note modified
                            // after the watermark adds an event.
                            if (HelperClasses.RemoteWrapper.GetNotes(user, user.EmailAddress).Any(note => note.LastModifiedUTC > watermark))
                            {
                                ModifiedEventType modEvent = new ModifiedEventType { Item = new ItemIdType { Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) }, ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderID) }, TimeStamp = DateTime.UtcNow, Watermark = newWaterMark };
                                eventCollection.Add(modEvent);
                                eventItemsElementCollection.Add(ItemsChoiceType.ModifiedEvent);
                            }
                        }
                    }
                }


                GetEventsResponseMessageType singleMessage = new GetEventsResponseMessageType();

                // Keeps the notification non-empty: with no changes a single StatusEvent still
                // hands the client the new watermark.
                if (eventCollection.Count == 0)
                {
                    BaseNotificationEventType baseEvent = new BaseNotificationEventType();
                    baseEvent.Watermark = newWaterMark;
                    eventCollection.Add(baseEvent);
                    eventItemsElementCollection.Add(ItemsChoiceType.StatusEvent);
                }
                // PreviousWatermark echoes the request's watermark; MoreEvents is always false
                // because everything found is returned at once.
                singleMessage.Notification = new NotificationType() { Items = eventCollection.ToArray(), ItemsElementName = eventItemsElementCollection.ToArray(), MoreEvents = false, MoreEventsSpecified = true, SubscriptionId = request.SubscriptionId, PreviousWatermark = request.Watermark };
                singleMessage.ResponseCode = ResponseCodeType.NoError;
                singleMessage.ResponseCodeSpecified = true;
                singleMessage.ResponseClass = ResponseClassType.Success;
                messageCollection.Add(singleMessage);
                itemsElementCollection.Add(ItemsChoiceType4.GetEventsResponseMessage);
                response.ResponseMessages.Items = messageCollection.ToArray();
                response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            catch (Exception e)
            {
                // The exception is only logged when IsDebugMode is on.
                AddDebugLog(e.ToString());
            }
            ExchangeHelpers.CatchReturnNull();
            return null;
        }

        /// <summary>
        /// Takes no request and stores nothing: it always answers with a single success message
        /// containing no attachments.
        /// </summary>
        public static CreateAttachmentResponseType DoCreateAttachment()
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user)) return null;
            CreateAttachmentResponseType response = new CreateAttachmentResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            messageCollection.Add(new AttachmentInfoResponseMessageType
            {
                ResponseCode = ResponseCodeType.NoError,
                ResponseClass = ResponseClassType.Success,
                ResponseCodeSpecified = true
            });
            itemsElementCollection.Add(ItemsChoiceType4.CreateAttachmentResponseMessage);
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            return response;
        }

        /// <summary>
        /// Returns the content of each requested attachment. An attachment ID has the form
        /// 'messageId|partIndex'; the message ID is split into folder ID and message UID, the
        /// folder path is looked up, and shared folder paths are redirected to the owner's mailbox.
        /// Any failure for one ID gives ErrorItemNotFound for that ID.
        /// </summary>
        public static GetAttachmentResponseType DoGetAttachment(GetAttachmentType request)
        {
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }
            GetAttachmentResponseType response = new GetAttachmentResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            foreach (RequestAttachmentIdType attachmentID in request.AttachmentIds)
            {
                try
                {
                    // E.g. an ID ending in '|2' asks for part 2 of the message; an ID without '|'
                    // has no part index and is reported as not found.
                    string[] tokens = attachmentID.Id.Split('|');
                    if (tokens.Length == 1)
                    {
                        //Error
                        AttachmentInfoResponseMessageType singleMessage = new AttachmentInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                        singleMessage.ResponseCodeSpecified = true;
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.GetAttachmentResponseMessage);
                        continue;
                    }

                    string emailAddress = user.EmailAddress;
                    // SeperateMessageID extracts the folder ID and the message UID from the
                    // message part of the attachment ID.
                    ExchangeHelpers.SeparatedMessageId separatedID = ExchangeHelpers.SeperateMessageID(tokens[0]);
                    string folderPath = HelperClasses.RemoteWrapper.GetFolderPathFromID(user, separatedID.FolderID);
                    // Shared folders resolve to 'publicfoldersroot*\\owner|folder', so the part is
                    // read from the owner's mailbox in the caller's domain.
                    if (folderPath.StartsWith("publicfoldersroot*\\"))
                    {
                        string[] results = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                        emailAddress = results[0] + "@" + user.Domain;
                        folderPath = results[1];
                    }
                    // A part index that is not a number makes int.Parse throw, which the catch
                    // below reports as not found.
                    ZallaLio.Config.Messages.MessagePartData part = HelperClasses.RemoteWrapper.GetMessagePart(user, emailAddress, folderPath, separatedID.Uid, int.Parse(tokens[1]));
                    if (part == null)
                    {
                        //Error
                        AttachmentInfoResponseMessageType singleMessage = new AttachmentInfoResponseMessageType();
                        singleMessage.ResponseClass = ResponseClassType.Error;
                        singleMessage.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                        singleMessage.ResponseCodeSpecified = true;
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.GetAttachmentResponseMessage);
                        continue;
                    }
                    string incomingFileName = part.name;
                    // The part's name is preferred; fileName is used when the name is empty or
                    // whitespace.
                    if (string.IsNullOrWhiteSpace(incomingFileName))
                    {
                        incomingFileName = part.fileName;
                    }
                    // The name may contain encoded words, which FindAndDecodeWords turns into
                    // plain text; the content type is rebuilt as 'type/subType'.
                    AttachmentInfoResponseMessageType singleAttachment = new AttachmentInfoResponseMessageType { Attachments = new AttachmentType[] { new FileAttachmentType { AttachmentId = new AttachmentIdType { Id = attachmentID.Id }, Name = CommonTextConverter.FindAndDecodeWords(incomingFileName), ContentType = part.type + "/" + part.subType, Content = part.GetBytes() } }, ResponseClass = ResponseClassType.Success, ResponseCodeSpecified = true, ResponseCode = ResponseCodeType.NoError };
                    // Trims spaces, tabs and angle brackets, so '<part1>' becomes 'part1'.
                    string oldContentID = part.contentId.Trim(new char[] { ' ', '\t', '<', '>' });
                    // Inline only when the disposition is 'inline' in any case; a null disposition
                    // counts as not inline.
                    bool isInline = (part.disposition?.ToLowerInvariant() == "inline");
                    if (oldContentID.HasValue())
                    {
                        singleAttachment.Attachments[0].ContentId = oldContentID;
                    }
                    else
                    {
                        // Parts without a content ID get a new GUID, so the ID differs on every
                        // fetch.
                        singleAttachment.Attachments[0].ContentId = Guid.NewGuid().ToString();
                    }
                    singleAttachment.Attachments[0].IsInline = isInline;
                    singleAttachment.Attachments[0].IsInlineSpecified = true;
                    messageCollection.Add(singleAttachment);
                    itemsElementCollection.Add(ItemsChoiceType4.GetAttachmentResponseMessage);
                }
                catch
                {
                    AttachmentInfoResponseMessageType singleMessage = new AttachmentInfoResponseMessageType();
                    singleMessage.ResponseClass = ResponseClassType.Error;
                    singleMessage.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                    singleMessage.ResponseCodeSpecified = true;
                    messageCollection.Add(singleMessage);
                    itemsElementCollection.Add(ItemsChoiceType4.GetAttachmentResponseMessage);
                }
            }
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            ExchangeHelpers.AddLog(user, response);
            return response;
        }

        /// <summary>
        /// Answers ID conversion requests without looking anything up: each AlternateIdType source
        /// gets a success message holding the same fixed ID, the encoded Guid.Empty plus '|0', in
        /// the requested destination format with the source's mailbox. The reply is not logged.
        /// </summary>
        public static ConvertIdResponseType DoConvertId(ConvertIdType request)
        {
            //Authenticate User
            UserData user;
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user)) return null;
            ConvertIdResponseType response = new ConvertIdResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();
            List<ResponseMessageType> messageCollection = new List<ResponseMessageType>();
            List<ItemsChoiceType4> itemsElementCollection = new List<ItemsChoiceType4>();
            foreach (AlternateIdBaseType sourceID in request.SourceIds)
            {
                if (sourceID is AlternateIdType)
                {
                    AlternateIdType converted = (AlternateIdType)sourceID;
                    switch (converted.Format)
                    {//There is NO reason to do anything given our IDs are completly static
                        case IdFormatType.EwsLegacyId:
                            break;
                        case IdFormatType.EwsId:
                            break;
                        case IdFormatType.EntryId:
                            break;
                        case IdFormatType.HexEntryId:
                            break;
                        case IdFormatType.StoreId:
                            break;
                        case IdFormatType.OwaId:
                            break;
                    }

                    try
                    {
                        // The source ID itself is not read; only its Mailbox and the request's
                        // DestinationFormat are copied.
                        ConvertIdResponseMessageType singleMessage = new ConvertIdResponseMessageType { ResponseClass = ResponseClassType.Success, ResponseCode = ResponseCodeType.NoError, ResponseCodeSpecified = true, AlternateId = new AlternateIdType { Format = request.DestinationFormat, Id = ExchangeHelpers.EncodeTo64(Guid.Empty.ToString()) + "|0", Mailbox = converted.Mailbox } };
                        messageCollection.Add(singleMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.ConvertIdResponseMessage);
                    }
                    catch
                    {
                        ConvertIdResponseMessageType errorMessage = new ConvertIdResponseMessageType { ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorNonExistentMailbox, MessageText = "Error. Mailbox user not found.", ResponseCodeSpecified = true };
                        messageCollection.Add(errorMessage);
                        itemsElementCollection.Add(ItemsChoiceType4.ConvertIdResponseMessage);
                    }

                }
                else if (sourceID is AlternatePublicFolderItemIdType)
                {
                    AlternatePublicFolderItemIdType converted = (AlternatePublicFolderItemIdType)sourceID;
                }
                else if (sourceID is AlternatePublicFolderIdType)
                {
                    AlternatePublicFolderIdType converted = (AlternatePublicFolderIdType)sourceID;
                }
            }
            response.ResponseMessages.Items = messageCollection.ToArray();
            response.ResponseMessages.ItemsElementName = itemsElementCollection.ToArray();
            return response;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Authenticates a user who is coming into the Web Services library
        /// </summary>
        /// <param name="context">The context representing the current HttpRequest</param>
        /// <param name="user">An out parameter which will hold the UserData of the user who authenticated. If no user authenticates, this will be set to UserData.Empty</param>
        /// <returns>True on success of authentication. False otherwise</returns>
        private static bool AuthenticateUser(HttpContext context, out UserData user)
        {
            // This method takes the credentials sent in through the header, decodes them, and attempts to authenticate them. 
            // It finishes by checking licensing and throws errors based on those rules. It returns the current user data object
            // so that later methods have access to it.

            //Decode
            string authString = context.Request.Headers["Authorization"];
            // A missing header, or one shorter than six characters, is rejected with 401 before
            // any decoding is tried.
            if (authString == null || authString.Length < 6)
            {
                user = UserData.Empty;
                ExchangeHelpers.RejectWith401(context);
                return false;
            }
            // Drops the first six characters, the length of the 'Basic ' scheme prefix; the rest
            // is the Base64 of 'name:password'.
            authString = authString.Remove(0, 6);
            // Split at most once, so a password containing ':' is kept whole.
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authString)).Split(new char[] { ':' }, 2);
            // A name given as 'DOMAIN\\name' keeps only the part after the backslash.
            if (credentials[0].Contains('\\'))
            {
                credentials[0] = credentials[0].Split('\\')[1];
            }
            //Authenticate
            if (credentials[0].ContainsInvariant("@"))
            {
                // A name with '@' is used as the full login address; a Login exception here is not
                // caught.
                user = HelperClasses.RemoteWrapper.Login(credentials[0], credentials[1], false);
            }
            else
            {
                // Without a domain in the name, the Host header supplies it: 'mail.host' is
                // shortened to 'host', and the login becomes 'name@host'.
                string domain = context.Request.Headers["Host"];
                if (domain.StartsWithInvariant("mail."))
                {
                    domain = domain.Substring(5);
                }

                try
                {
                    user = HelperClasses.RemoteWrapper.Login(credentials[0] + "@" + domain, credentials[1], false);
                }
                catch
                {
                    user = UserData.Empty;
                }
            }

            //Check Licensing
            bool errors = !HelperClasses.LicensingHelper.Details.IsExchangeWebServicesEnabled || !HelperClasses.LicensingHelper.Details.HasEnterpriseFunctionality;
            if (!errors)
            {
                errors = !HelperClasses.RemoteWrapper.GetDomainSettings(user, user.Domain).EnableEWS;
            }
            //Handle any errors or just failure to authenticate
            if (user == null || user == UserData.Empty || errors)
            {
                // A failed login, a missing licence feature and EWS switched off for the domain
                // all get the same 401.
                ExchangeHelpers.RejectWith401(context);
                return false;
            }
            //Allow Request
            return true;
        }

        /// <summary>
        /// Adds the given folder; with deepCrawl it also adds each of the folder's children and
        /// passes each to DeepCrawlFolder, giving parentFolder.Path as their parent path.
        /// </summary>
        private static void CrawlFolder(FolderResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.Folder parentFolder, bool deepCrawl, ref List<BaseFolderType> folderList, UserData user)
        {
            FolderType parentDisplay = new FolderType();
            SetFolderProperties(shape, parentFolder, ref parentDisplay, "", user);
            folderList.Add(parentDisplay);
            if (deepCrawl)
            {
                foreach (ZallaLio.RemoteInterface.DataClasses.Folder subFolder in parentFolder.SubFolders)
                {
                    FolderType subDisplay = new FolderType();
                    SetFolderProperties(shape, subFolder, ref subDisplay, "", user);
                    folderList.Add(subDisplay);
                    DeepCrawlFolder(ref folderList, shape, subFolder, parentFolder.Path, user);
                }
            }
        }

        /// <summary>
        /// Adds the folder it is given and then walks its children depth-first, each child
        /// receiving the current folder's Path as its parent path, so folders come out in
        /// pre-order.
        /// </summary>
        private static void DeepCrawlFolder(ref List<BaseFolderType> folderList, FolderResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.Folder currentFolder, string parentFolderPath, UserData user)
        {
            FolderType currentDisplay = new FolderType();
            SetFolderProperties(shape, currentFolder, ref currentDisplay, parentFolderPath, user);
            folderList.Add(currentDisplay);
            foreach (ZallaLio.RemoteInterface.DataClasses.Folder subFolder in currentFolder.SubFolders)
            {
                DeepCrawlFolder(ref folderList, shape, subFolder, currentFolder.Path, user);
            }
        }

        /// <summary>
        /// Builds the Folder used for the shared root, named 'Shared Folders' with path
        /// 'publicfoldersroot*'. A new instance is built on every call.
        /// </summary>
        private static ZallaLio.RemoteInterface.DataClasses.Folder GenerateSharedFoldersRoot(UserData user)
        {
            ZallaLio.RemoteInterface.DataClasses.Folder publicFoldersTemplate = new ZallaLio.RemoteInterface.DataClasses.Folder("Shared Folders", 0U, 0L, "publicfoldersroot*");
            HelperClasses.RemoteWrapper.GetUsersShareConnectors(user)
                .Where(scd => scd.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Folder && scd.Mapped)
                .Each(scd =>
                {
                });
            return publicFoldersTemplate;
        }

        /// <summary>
        /// Maps a distinguished ID to a Folder. The roots are proxies: msgfolderroot has the
        /// top-level listing as children, root the recursive listing, and publicfoldersroot the
        /// shared root. Deleted items, sent items and junk map to fixed folder names, drafts and
        /// inbox to their own enum names; any other ID returns null, which callers read as a pseudo
        /// folder or as not found.
        /// </summary>
        private static ZallaLio.RemoteInterface.DataClasses.Folder GetFolderFromDistinguishedID(DistinguishedFolderIdType idType, ZallaLio.RemoteInterface.DataClasses.Folder[] userFolders, UserData user)
        {
            ZallaLio.RemoteInterface.DataClasses.Folder returnData;
            // Defaults to the enum name, e.g. 'inbox', which the drafts and inbox cases compare
            // with folder paths unchanged.
            string folderName = idType.Id.ToString();
            returnData = null;
            switch (idType.Id)
            {
                case DistinguishedFolderIdNameType.msgfolderroot:
                    //root is at the top...this gives the user the entire tree of all folders the user has
                    returnData = ExchangeHelpers.GenerateProxyFolder("msgfolderroot*", HelperClasses.RemoteWrapper.ListFolders(user, user.EmailAddress), null);
                    break;
                case DistinguishedFolderIdNameType.root:
                    returnData = ExchangeHelpers.GenerateProxyFolder("root*", HelperClasses.RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress), null);
                    break;
                case DistinguishedFolderIdNameType.publicfoldersroot:
                    returnData = GenerateSharedFoldersRoot(user);
                    break;
                case DistinguishedFolderIdNameType.deleteditems:
                    // These three folders are matched by fixed English names instead of the enum
                    // name.
                    folderName = "Deleted Items";
                    returnData = userFolders.Where(f => f.Path.EqualsInvariant(folderName)).FirstOrDefault();
                    break;
                case DistinguishedFolderIdNameType.sentitems:
                    folderName = "Sent Items";
                    returnData = userFolders.Where(f => f.Path.EqualsInvariant(folderName)).FirstOrDefault();
                    break;
                case DistinguishedFolderIdNameType.junkemail:
                    folderName = "Junk E-Mail";
                    returnData = userFolders.Where(f => f.Path.EqualsInvariant(folderName)).FirstOrDefault();
                    break;
                case DistinguishedFolderIdNameType.drafts:
                case DistinguishedFolderIdNameType.inbox:
                    returnData = userFolders.Where(f => f.Path.EqualsInvariant(folderName)).FirstOrDefault();
                    break;
            }
            return returnData;
        }

        /// <summary>
        /// Adds the extra folder properties a shape asks for. Extended properties given by tag are
        /// answered for a few fixed tags; unindexed field URIs set the matching FolderType members,
        /// overriding anything the base shape set; any other request goes to CatchReturnNull.
        /// ExtendedProperty is always assigned, as an empty array when nothing was added.
        /// </summary>
        private static void HandleAdditionalFolderProperties(BasePathToElementType[] additionalProperties, ZallaLio.RemoteInterface.DataClasses.Folder folder, ref FolderType folderType, string parentFolderPath, UserData user)
        {
            List<ExtendedPropertyType> extendedProperties = new List<ExtendedPropertyType>();
            foreach (BasePathToElementType currentProperty in additionalProperties)
            {
                if (currentProperty.GetType() == typeof(PathToExtendedFieldType))
                {
                    PathToExtendedFieldType currentPropertyType = (PathToExtendedFieldType)currentProperty;
                    // Only extended properties addressed by tag are answered; those with a
                    // PropertyId go to CatchReturnNull.
                    if (!currentPropertyType.PropertyIdSpecified)
                    {
                        if (currentPropertyType.PropertyTag != null)
                        {
                            // Lowering the case lets '0x66B3' match '0x66b3'; each case pair lists
                            // one tag in decimal and in hex, e.g. 0x66b3 equals 26291.
                            string propertyTag = currentPropertyType.PropertyTag.ToLower();
                            switch (propertyTag)
                            {
                                case "26291":
                                case "0x66b3":
                                    // The folder's Size is returned as an integer string.
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Integer }, Item = folder.Size.ToString() });
                                    break;
                                case "26378":
                                case "0x670a":
                                    // Mail folders report their store last-modified time; pseudo
                                    // folders, whose paths contain '*', report the current time,
                                    // so they always appear freshly modified.
                                    if (!folder.Path.Contains('*'))
                                    {
                                        DateTime lastModified = HelperClasses.RemoteWrapper.GetLastModifiedUTC(user, user.EmailAddress, folder.Path);
                                        // Written with a literal Z suffix and no conversion, so
                                        // the value is taken to be UTC as returned.
                                        extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.SystemTime }, Item = lastModified.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'") });
                                    }
                                    else
                                    {
                                        DateTime newLastMod = DateTime.UtcNow;
                                        extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.SystemTime }, Item = newLastMod.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'") });
                                    }
                                    break;
                                case "26379":
                                case "0x670b":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Integer }, Item = "0" });
                                    break;
                                case "4340":
                                case "0x10f4":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Boolean }, Item = "false" });
                                    break;
                                default:
                                    ExchangeHelpers.CatchReturnNull();
                                    break;
                            }
                        }
                    }
                    else
                    {
                        ExchangeHelpers.CatchReturnNull();
                    }
                }
                else if (currentProperty.GetType() == typeof(PathToExceptionFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToIndexedFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToUnindexedFieldType))
                {
                    UnindexedFieldURIType convertedType = (currentProperty as PathToUnindexedFieldType).FieldURI;
                    switch (convertedType)
                    {
                        case UnindexedFieldURIType.folderManagedFolderInformation:
                            break;
                        case UnindexedFieldURIType.folderChildFolderCount:
                            // A null SubFolders array counts as zero children.
                            folderType.ChildFolderCount = folder.SubFolders != null ? folder.SubFolders.Length : 0;
                            folderType.ChildFolderCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderDisplayName:
                            // Only the last path segment is shown, e.g. 'Inbox\\Reports' gives
                            // 'Reports'.
                            folderType.DisplayName = folder.TranslatedName.Split('\\').Last();
                            break;
                        case UnindexedFieldURIType.folderFolderId:
                            if (folder.Path.Contains("*"))
                            {
                                // The ID is looked up by the folder's full path, and the ChangeKey
                                // is the encoded current time as for every FolderId built in this
                                // class.
                                folderType.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folder.Path), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
                            }
                            else
                            {
                                folderType.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folder.Path), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
                            }
                            break;
                        case UnindexedFieldURIType.folderParentFolderId:
                            // The parent path is derived from the folder's own path, replacing the
                            // parentFolderPath argument.
                            parentFolderPath = ExchangeHelpers.ExtractParentFolderPath(folder.Path);
                            if (!parentFolderPath.Contains("*"))
                            {
                                folderType.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, parentFolderPath), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
                            }
                            else
                            {
                                // A pseudo parent's ID is returned without a ChangeKey.
                                folderType.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, parentFolderPath) };
                            }
                            break;
                        case UnindexedFieldURIType.folderTotalCount:
                            folderType.TotalCount = folder.TotalMessages;
                            folderType.TotalCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderUnreadCount:
                            folderType.UnreadCount = folder.UnRead;
                            folderType.UnreadCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderFolderClass:
                            // Only the 'notes*' proxy is a sticky-note folder; every other folder
                            // here is reported as a mail folder.
                            folderType.FolderClass = folder.Path == "notes*" ? "IPF.StickyNote" : "IPF.Note";
                            break;
                        case UnindexedFieldURIType.folderEffectiveRights:
                            folderType.EffectiveRights = new EffectiveRightsType();
                            // The shared root allows everything but creating subfolders; a shared
                            // folder is read-only, with Modify only for Full access; the user's
                            // own folders allow everything.
                            if (folder.Path.StartsWith("publicfoldersroot*"))
                            {
                                string folderPath = folder.Path.Replace("publicfoldersroot*", "");
                                if (folderPath.Length == 0)
                                {
                                    folderType.EffectiveRights.CreateAssociated = true;
                                    folderType.EffectiveRights.CreateContents = true;
                                    folderType.EffectiveRights.CreateHierarchy = false;
                                    folderType.EffectiveRights.Delete = true;
                                    folderType.EffectiveRights.Modify = true;
                                    folderType.EffectiveRights.Read = true;
                                }
                                else
                                {
                                    // Drops the leading backslash so the remainder splits into
                                    // owner and item ID, as in DoGetFolder.
                                    folderPath = folderPath.Remove(0, 1);
                                    string[] tokens = folderPath.Split('|');
                                    // Here the connector must match the item ID and owner exactly,
                                    // unlike the case-insensitive match in DoGetFolder.
                                    ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetUsersShareConnectors(user).Where(scd => scd.ItemID == tokens[1] && scd.OwnerUsername == tokens[0]).FirstOrDefault();
                                    folderType.EffectiveRights.CreateAssociated = false;
                                    folderType.EffectiveRights.CreateContents = false;
                                    folderType.EffectiveRights.CreateHierarchy = false;
                                    folderType.EffectiveRights.Delete = false;
                                    folderType.EffectiveRights.Modify = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    folderType.EffectiveRights.Read = true;
                                }
                            }
                            else
                            {
                                folderType.EffectiveRights.CreateAssociated = true;
                                folderType.EffectiveRights.CreateContents = true;
                                folderType.EffectiveRights.CreateHierarchy = true;
                                folderType.EffectiveRights.Delete = true;
                                folderType.EffectiveRights.Modify = true;
                                folderType.EffectiveRights.Read = true;
                            }
                            break;
                        case UnindexedFieldURIType.folderPermissionSet:
                            // Applies to shared folders only, not to the shared root itself.
                            if (folder.Path.StartsWith("publicfoldersroot*") && folder.Path != "publicfoldersroot*")
                            {
                                string folderPath = folder.Path.Replace("publicfoldersroot*", "");
                                folderPath = folderPath.Remove(0, 1);
                                string[] tokens = folderPath.Split('|');
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetUsersShareConnectors(user).Where(scd => scd.ItemID == tokens[1] && scd.OwnerUsername == tokens[0]).FirstOrDefault();
                                folderType.PermissionSet = new PermissionSetType
                                {
                                    Permissions = new PermissionType[]
                                    {
                                        new PermissionType
                                        {
                                            UserId = new UserIdType
                                            {
                                                DisplayName = user.EmailAddress,
                                                PrimarySmtpAddress = user.EmailAddress
                                            },
                                            CanCreateItems = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full,
                                            CanCreateItemsSpecified = true,
                                            CanCreateSubFolders = false,
                                            CanCreateSubFoldersSpecified = true,
                                            DeleteItems = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full ? PermissionActionType.All : PermissionActionType.None,
                                            DeleteItemsSpecified = true,
                                            EditItems = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full ? PermissionActionType.All : PermissionActionType.None,
                                            EditItemsSpecified = true,
                                            IsFolderOwner = false,
                                            IsFolderOwnerSpecified = true,
                                            IsFolderVisible = true,
                                            IsFolderVisibleSpecified = true,
                                            PermissionLevel = PermissionLevelType.Custom,
                                            ReadItems = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full || connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Read ? PermissionReadAccessType.FullDetails : PermissionReadAccessType.None,
                                            ReadItemsSpecified = true
                                        }
                                    }
                                };
                            }
                            else
                            {
                                // The user's own folders and the shared root report the user as
                                // owner with every permission.
                                folderType.PermissionSet = new PermissionSetType
                                {
                                    Permissions = new PermissionType[]
                                    {
                                        new PermissionType
                                        {
                                            UserId = new UserIdType
                                            {
                                                DisplayName = user.EmailAddress,
                                                PrimarySmtpAddress = user.EmailAddress
                                            },
                                            CanCreateItems = true,
                                            CanCreateItemsSpecified = true,
                                            CanCreateSubFolders = true,
                                            CanCreateSubFoldersSpecified = true,
                                            DeleteItems = PermissionActionType.All,
                                            DeleteItemsSpecified = true,
                                            EditItems = PermissionActionType.All,
                                            EditItemsSpecified = true,
                                            IsFolderOwner = true,
                                            IsFolderOwnerSpecified = true,
                                            IsFolderVisible = true,
                                            IsFolderVisibleSpecified = true,
                                            PermissionLevel = PermissionLevelType.Custom,
                                            ReadItems = PermissionReadAccessType.FullDetails,
                                            ReadItemsSpecified = true
                                        }
                                    }
                                };
                            }
                            break;
                        default:
                            ExchangeHelpers.CatchReturnNull();
                            break;
                    }
                }
            }
            // Assigned even when empty, replacing any ExtendedProperty value set earlier.
            folderType.ExtendedProperty = extendedProperties.ToArray();
        }

        /// <summary>
        /// Adds the extra properties of a tasks folder. An empty ownerEmail means the caller's own
        /// task list; otherwise the owner's shared list is described. Besides tags, extended
        /// properties may be named: foldercolor gets a fixed colour and folderorder the next
        /// counter value. Unindexed fields override what SetTasksFolderProperties set from the base
        /// shape.
        /// </summary>
        private static void HandleAdditionalTasksFolderProperties(BasePathToElementType[] additionalProperties, ref TasksFolderType tasksFolder, string ownerEmail, UserData user, ref int folderOrder, string sharedName)
        {
            List<ExtendedPropertyType> extendedProperties = new List<ExtendedPropertyType>();
            foreach (BasePathToElementType currentProperty in additionalProperties)
            {
                if (currentProperty.GetType() == typeof(PathToExtendedFieldType))
                {
                    PathToExtendedFieldType currentPropertyType = (PathToExtendedFieldType)currentProperty;
                    if (!currentPropertyType.PropertyIdSpecified)
                    {
                        // An empty tag falls through to the PropertyName check below.
                        if (!string.IsNullOrEmpty(currentPropertyType.PropertyTag))
                        {
                            switch (currentPropertyType.PropertyTag.ToLower())
                            {
                                case "26378":
                                case "0x670a":
                                    //Last Modified Time
                                    break;
                                case "26379":
                                case "0x670b":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Integer }, Item = "0" });
                                    break;
                                case "4340":
                                case "0x10f4":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Boolean }, Item = "false" });
                                    break;
                                // This tag is answered with an empty string.
                                case "12292":
                                case "0x3004":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.String }, Item = "" });
                                    break;
                                default:
                                    ExchangeHelpers.CatchReturnNull();
                                    break;
                            }
                        }
                        else if (!string.IsNullOrEmpty(currentPropertyType.PropertyName))
                        {
                            // Names are compared in lower case, so 'FolderColor' and 'foldercolor'
                            // match; any other name adds nothing.
                            switch (currentPropertyType.PropertyName.ToLowerInvariant())
                            {
                                case "foldercolor":
                                    {
                                        //PR_FOLDER_COLOR
                                        extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertySetId = "a7b529b5-4b75-47a7-a24f-20743d6c55cd", PropertyName = currentPropertyType.PropertyName, PropertyType = MapiPropertyTypeType.String }, Item = "#2CA10BFF" });
                                        break;
                                    }
                                case "folderorder":
                                    //PR_FOLDER_ORDER
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertySetId = "a7b529b5-4b75-47a7-a24f-20743d6c55cd", PropertyName = currentPropertyType.PropertyName, PropertyType = MapiPropertyTypeType.Integer }, Item = (++folderOrder).ToString() });
                                    break;
                            }
                        }
                    }
                }
                else if (currentProperty.GetType() == typeof(PathToExceptionFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToIndexedFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToUnindexedFieldType))
                {
                    UnindexedFieldURIType convertedType = (currentProperty as PathToUnindexedFieldType).FieldURI;
                    switch (convertedType)
                    {
                        case UnindexedFieldURIType.folderManagedFolderInformation:
                            break;
                        case UnindexedFieldURIType.folderChildFolderCount:
                            tasksFolder.ChildFolderCount = 0;
                            tasksFolder.ChildFolderCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderDisplayName:
                            // The own task list takes its name from the first PersonalTask view,
                            // or the empty string without one; a shared list takes sharedName.
                            CalendarTaskViewSettings personalCalView = HelperClasses.RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress).CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalTask);
                            string defaultTasksName = personalCalView != null ? personalCalView.FriendlyName : "";
                            tasksFolder.DisplayName = string.IsNullOrEmpty(ownerEmail) ? defaultTasksName : sharedName;
                            break;
                        case UnindexedFieldURIType.folderFolderId:
                            // Own task list: the 'tasks*' ID with a ChangeKey; shared list:
                            // 'publicfoldersroot*\\owner|tasks*' without one.
                            if (string.IsNullOrEmpty(ownerEmail))
                            {
                                tasksFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "tasks*"), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
                            }
                            else
                            {
                                tasksFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*\\" + ownerEmail + "|tasks*") };
                            }
                            break;
                        case UnindexedFieldURIType.folderParentFolderId:
                            // The parent is msgfolderroot for the own list and the shared root for
                            // a shared one.
                            tasksFolder.ParentFolderId = string.IsNullOrEmpty(ownerEmail) ? new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") } : new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                            break;
                        case UnindexedFieldURIType.folderTotalCount:
                            // Counts every task in the list; a shared list is read as owner plus
                            // '@' plus the caller's domain.
                            List<TaskEventData> tasks = string.IsNullOrEmpty(ownerEmail) ? new List<TaskEventData>(HelperClasses.RemoteWrapper.GetTasks(user, user.Domain, user.EmailAddress, "").Events) : new List<TaskEventData>(HelperClasses.RemoteWrapper.GetTasks(user, user.Domain, ownerEmail + "@" + user.Domain, "").Events);
                            tasksFolder.TotalCount = tasks.Count;
                            tasksFolder.TotalCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderFolderClass:
                            // Fixed folder class for every tasks folder.
                            tasksFolder.FolderClass = "IPF.Task";
                            break;
                        case UnindexedFieldURIType.folderEffectiveRights:
                            tasksFolder.EffectiveRights = new EffectiveRightsType();
                            // The own list allows everything except creating subfolders.
                            if (string.IsNullOrEmpty(ownerEmail))
                            {
                                tasksFolder.EffectiveRights.CreateAssociated = true;
                                tasksFolder.EffectiveRights.CreateContents = true;
                                tasksFolder.EffectiveRights.CreateHierarchy = false;
                                tasksFolder.EffectiveRights.Delete = true;
                                tasksFolder.EffectiveRights.Modify = true;
                                tasksFolder.EffectiveRights.Read = true;
                            }
                            else
                            {
                                // Full access allows creating, modifying and deleting; Read or
                                // higher allows reading.
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetSharesAvailableToUser(user).Where(s => s.OwnerUsername.EqualsInvariant(ownerEmail) && s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks).FirstOrDefault();
                                if (connector != null)
                                {
                                    tasksFolder.EffectiveRights.CreateHierarchy = false;
                                    tasksFolder.EffectiveRights.CreateContents = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    tasksFolder.EffectiveRights.CreateAssociated = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    tasksFolder.EffectiveRights.Modify = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    tasksFolder.EffectiveRights.Read = connector.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read;
                                    tasksFolder.EffectiveRights.Delete = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                }
                                else
                                {
                                    // Without a matching connector the shared list is reported as
                                    // read-only.
                                    tasksFolder.EffectiveRights.CreateAssociated = false;
                                    tasksFolder.EffectiveRights.CreateContents = false;
                                    tasksFolder.EffectiveRights.CreateHierarchy = false;
                                    tasksFolder.EffectiveRights.Delete = false;
                                    tasksFolder.EffectiveRights.Modify = false;
                                    tasksFolder.EffectiveRights.Read = true;
                                }
                            }
                            break;
                        default:
                            ExchangeHelpers.CatchReturnNull();
                            break;
                    }
                }
            }
            // Assigned even when empty, as for mail folders.
            tasksFolder.ExtendedProperty = extendedProperties.ToArray();
        }

        /// <summary>
        /// Adds the extra properties of a calendar folder, with the same tag and name handling as
        /// for tasks. An empty ownerEmail means the caller's calendar, with uid null for the
        /// default one; otherwise the owner's shared calendar. foldercolor comes from the
        /// calendar's view setting, and PropertySetId is the uid when there is one.
        /// </summary>
        private static void HandleAdditionalCalendarFolderProperties(BasePathToElementType[] additionalProperties, ref CalendarFolderType calendarFolder, string ownerEmail, UserData user, ref int folderOrder, string sharedName, string uid = null)
        {
            List<ExtendedPropertyType> extendedProperties = new List<ExtendedPropertyType>();
            foreach (BasePathToElementType currentProperty in additionalProperties)
            {
                if (currentProperty.GetType() == typeof(PathToExtendedFieldType))
                {
                    PathToExtendedFieldType currentPropertyType = (PathToExtendedFieldType)currentProperty;
                    if (!currentPropertyType.PropertyIdSpecified)
                    {
                        if (!string.IsNullOrEmpty(currentPropertyType.PropertyTag))
                        {
                            switch (currentPropertyType.PropertyTag.ToLower())
                            {
                                case "26378":
                                case "0x670a":
                                    //Last Modified Time
                                    break;
                                case "26379":
                                case "0x670b":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Integer }, Item = "0" });
                                    break;
                                case "4340":
                                case "0x10f4":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Boolean }, Item = "false" });
                                    break;
                                case "12292":
                                case "0x3004":
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.String }, Item = "" });
                                    break;
                                default:
                                    ExchangeHelpers.CatchReturnNull();
                                    break;
                            }
                        }
                        else if (!string.IsNullOrEmpty(currentPropertyType.PropertyName))
                        {
                            switch (currentPropertyType.PropertyName.ToLowerInvariant())
                            {
                                case "foldercolor":
                                    //PR_FOLDER_COLOR
                                    var calendarViews = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar);
                                    // The default calendar (uid null) uses the view flagged
                                    // IsDefault; any other uses the view whose UID matches.
                                    string calColor = (uid == null ? calendarViews.FirstOrDefault(p => p.IsDefault) : calendarViews.FirstOrDefault(p => p.UID == uid)).CalendarViewColor;
                                    if (string.IsNullOrEmpty(calColor))
                                    {
                                        // A fixed colour is used when the view has none.
                                        calColor = "#0252D4FF";
                                    }
                                    // Secondary calendars answer under their uid as PropertySetId;
                                    // the default calendar under a fixed set ID.
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertySetId = uid ?? "a7b529b5-4b75-47a7-a24f-20743d6c55cd", PropertyName = currentPropertyType.PropertyName, PropertyType = MapiPropertyTypeType.String }, Item = calColor });
                                    break;
                                case "folderorder":
                                    //PR_FOLDER_ORDER
                                    extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertySetId = uid ?? "a7b529b5-4b75-47a7-a24f-20743d6c55cd", PropertyName = currentPropertyType.PropertyName, PropertyType = MapiPropertyTypeType.Integer }, Item = (++folderOrder).ToString() });
                                    break;
                            }
                        }
                    }
                }
                else if (currentProperty.GetType() == typeof(PathToExceptionFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToIndexedFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToUnindexedFieldType))
                {
                    UnindexedFieldURIType convertedType = (currentProperty as PathToUnindexedFieldType).FieldURI;
                    switch (convertedType)
                    {
                        case UnindexedFieldURIType.folderManagedFolderInformation:
                            break;
                        case UnindexedFieldURIType.folderChildFolderCount:
                            calendarFolder.ChildFolderCount = 0;
                            calendarFolder.ChildFolderCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderDisplayName:
                            // The display name is always the sharedName given by the caller, for
                            // own and shared calendars alike.
                            calendarFolder.DisplayName = sharedName;
                            break;
                        case UnindexedFieldURIType.folderFolderId:
                            if (string.IsNullOrEmpty(ownerEmail))
                            {
                                // The default calendar uses 'calendar*', others 'calendar*|uid',
                                // so the ID matches the path DoGetFolder resolves.
                                calendarFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, uid == null ? "calendar*" : "calendar*|" + uid) };
                            }
                            else
                            {
                                // Shared calendars use 'publicfoldersroot*\\owner|calendar*'.
                                calendarFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*\\" + ownerEmail + "|calendar*") };
                            }
                            break;
                        case UnindexedFieldURIType.folderParentFolderId:
                            calendarFolder.ParentFolderId = string.IsNullOrEmpty(ownerEmail) ? new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") } : new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                            break;
                        case UnindexedFieldURIType.folderTotalCount:
                            // The default calendar is read with an empty uid; a shared calendar is
                            // read by owner name.
                            CalendarData cal = HelperClasses.RemoteWrapper.GetCalendarEvents(user, user.Domain, string.IsNullOrEmpty(ownerEmail) ? user.EmailAddress : ownerEmail, uid ?? "");
                            if (cal != null)
                            {
                                // A missing calendar counts as zero events rather than failing.
                                calendarFolder.TotalCount = cal.Events.Count;
                            }
                            else
                            {
                                calendarFolder.TotalCount = 0;
                            }
                            calendarFolder.TotalCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderFolderClass:
                            calendarFolder.FolderClass = "IPF.Appointment";
                            break;
                        case UnindexedFieldURIType.folderEffectiveRights:
                            if (string.IsNullOrEmpty(ownerEmail))
                            {
                                // The user's own calendar allows everything except creating
                                // subfolders.
                                calendarFolder.EffectiveRights = new EffectiveRightsType { CreateHierarchy = false, CreateContents = true, CreateAssociated = true, Modify = true, Read = true, Delete = true };
                            }
                            else
                            {
                                // The shared calendar is matched by owner and the ItemID
                                // 'Calendar_', the ID DoGetFolder maps 'calendar*' to.
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetSharesAvailableToUser(user).Where(p => p.OwnerUsername.EqualsInvariant(ownerEmail) && p.ItemID.EqualsInvariant("Calendar_")).FirstOrDefault();
                                if (connector != null)
                                {
                                    // Without a connector EffectiveRights is left unset for the
                                    // shared calendar.
                                    calendarFolder.EffectiveRights = new EffectiveRightsType { CreateHierarchy = false, CreateContents = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full, CreateAssociated = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full, Modify = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full, Read = connector.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read, Delete = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full };
                                }
                            }
                            break;
                        default:
                            ExchangeHelpers.CatchReturnNull();
                            break;
                    }
                }
            }
            // Assigned even when empty.
            calendarFolder.ExtendedProperty = extendedProperties.ToArray();
        }

        /// <summary>
        /// Adds the extra properties of a contacts folder. folderPath is 'contacts*' for the
        /// caller's own address book, 'globaladdresslist*' for the address list, or
        /// 'publicfoldersroot*\\owner|contacts*' for a shared book. Only tag-addressed extended
        /// properties are answered.
        /// </summary>
        private static void HandleAdditionalContactsFolderProperties(BasePathToElementType[] additionalProperties, ref ContactsFolderType contactsFolder, string folderPath, string ownerUserName, UserData user, string sharedName)
        {
            List<ExtendedPropertyType> extendedProperties = new List<ExtendedPropertyType>();
            foreach (BasePathToElementType currentProperty in additionalProperties)
            {
                if (currentProperty.GetType() == typeof(PathToExtendedFieldType))
                {
                    PathToExtendedFieldType currentPropertyType = (PathToExtendedFieldType)currentProperty;
                    if (!currentPropertyType.PropertyIdSpecified)
                    {
                        // A null tag becomes '' and so goes to the default case.
                        switch ((currentPropertyType.PropertyTag ?? "").ToLower())
                        {
                            case "26378":
                            case "0x670a":
                                //Last Modified Time
                                break;
                            case "26379":
                            case "0x670b":
                                extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Integer }, Item = "0" });
                                break;
                            case "4340":
                            case "0x10f4":
                                extendedProperties.Add(new ExtendedPropertyType { ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = currentPropertyType.PropertyTag, PropertyType = MapiPropertyTypeType.Boolean }, Item = "false" });
                                break;
                            default:
                                ExchangeHelpers.CatchReturnNull();
                                break;
                        }
                    }
                }
                else if (currentProperty.GetType() == typeof(PathToExceptionFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToIndexedFieldType))
                {
                    ExchangeHelpers.CatchReturnNull();
                }
                else if (currentProperty.GetType() == typeof(PathToUnindexedFieldType))
                {
                    UnindexedFieldURIType convertedType = (currentProperty as PathToUnindexedFieldType).FieldURI;
                    switch (convertedType)
                    {
                        case UnindexedFieldURIType.folderManagedFolderInformation:
                            break;
                        case UnindexedFieldURIType.folderChildFolderCount:
                            contactsFolder.ChildFolderCount = 0;
                            contactsFolder.ChildFolderCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderDisplayName:
                            CalendarTaskViewSettings personalCalView = HelperClasses.RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress).CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalContact);
                            string personalName = personalCalView != null ? personalCalView.FriendlyName : "";
                            // Display names: own contacts use GlobalStrings.Contacts, the address
                            // list GlobalStrings.GlobalAddressList, and shared books the
                            // sharedName.
                            if (folderPath == "contacts*")
                            {
                                contactsFolder.DisplayName = HelperClasses.GlobalStrings.Contacts;
                            }
                            else if (folderPath == "globaladdresslist*")
                            {
                                contactsFolder.DisplayName = HelperClasses.GlobalStrings.GlobalAddressList;
                            }
                            else if (folderPath.StartsWith("publicfoldersroot*\\"))
                            {
                                contactsFolder.DisplayName = sharedName;
                            }
                            break;
                        case UnindexedFieldURIType.folderFolderId:
                            // The ID is looked up by folderPath directly, so the path passed in
                            // must be the one used when the ID was created.
                            contactsFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderPath) };
                            break;
                        case UnindexedFieldURIType.folderParentFolderId:
                            // Only the own address book sits under msgfolderroot; the address list
                            // and shared books sit under the shared root.
                            contactsFolder.ParentFolderId = folderPath == "contacts*" ? new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") } : new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                            break;
                        case UnindexedFieldURIType.folderTotalCount:
                            ZallaLio.RemoteInterface.DataClasses.ContactData[] unusedContacts;
                            ZallaLio.RemoteInterface.DataClasses.ContactGroupData[] unusedGroups;
                            ZallaLio.RemoteInterface.DataClasses.ContactGroupData unusedGeneral;
                            // The total counts the contacts returned by GetAddressBook for the
                            // caller's address; the group outputs are not used.
                            HelperClasses.RemoteWrapper.GetAddressBook(user, user.EmailAddress, out unusedContacts, out unusedGroups, out unusedGeneral);
                            contactsFolder.TotalCount = unusedContacts.Length;
                            contactsFolder.TotalCountSpecified = true;
                            break;
                        case UnindexedFieldURIType.folderFolderClass:
                            // Fixed folder class for every contacts folder.
                            contactsFolder.FolderClass = "IPF.Contact";
                            break;
                        case UnindexedFieldURIType.folderEffectiveRights:
                            contactsFolder.EffectiveRights = new EffectiveRightsType();
                            // The address list is read-only. For the user's own 'contacts*' none
                            // of the branches applies, so the new EffectiveRightsType keeps its
                            // default values.
                            if (folderPath == "globaladdresslist*")
                            {
                                contactsFolder.EffectiveRights.CreateAssociated = false;
                                contactsFolder.EffectiveRights.CreateContents = false;
                                contactsFolder.EffectiveRights.CreateHierarchy = false;
                                contactsFolder.EffectiveRights.Delete = false;
                                contactsFolder.EffectiveRights.Modify = false;
                                contactsFolder.EffectiveRights.Read = true;
                            }
                            else if (folderPath.StartsWith("publicfoldersroot*\\"))
                            {
                                // Full access allows creating, modifying and deleting contacts;
                                // Read or higher allows reading. No connector leaves the book
                                // read-only.
                                ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector = HelperClasses.RemoteWrapper.GetSharesAvailableToUser(user).Where(s => s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook && s.OwnerUsername.EqualsInvariant(ownerUserName)).FirstOrDefault();
                                if (connector != null)
                                {
                                    contactsFolder.EffectiveRights.CreateAssociated = false;
                                    contactsFolder.EffectiveRights.CreateContents = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    contactsFolder.EffectiveRights.CreateHierarchy = false;
                                    contactsFolder.EffectiveRights.Delete = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    contactsFolder.EffectiveRights.Modify = connector.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full;
                                    contactsFolder.EffectiveRights.Read = connector.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read;
                                }
                                else
                                {
                                    contactsFolder.EffectiveRights.CreateAssociated = false;
                                    contactsFolder.EffectiveRights.CreateContents = false;
                                    contactsFolder.EffectiveRights.CreateHierarchy = false;
                                    contactsFolder.EffectiveRights.Delete = false;
                                    contactsFolder.EffectiveRights.Modify = false;
                                    contactsFolder.EffectiveRights.Read = true;
                                }
                            }
                            break;
                        default:
                            ExchangeHelpers.CatchReturnNull();
                            break;
                    }
                }
            }
            // Assigned even when empty.
            contactsFolder.ExtendedProperty = extendedProperties.ToArray();
        }

        /// <summary>
        /// Adds the folder before its descendants, depth-first, each child receiving the current
        /// folder's Path as its parent path.
        /// </summary>
        private static void SyncAllFoldersRecursively(FolderResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.Folder currentFolder, string parentFolderPath, ref List<BaseFolderType> syncFolders, UserData user)
        {
            FolderType currentDisplay = new FolderType();
            SetFolderProperties(shape, currentFolder, ref currentDisplay, parentFolderPath, user);
            syncFolders.Add(currentDisplay);
            foreach (ZallaLio.RemoteInterface.DataClasses.Folder subFolder in currentFolder.SubFolders)
            {
                SyncAllFoldersRecursively(shape, subFolder, currentFolder.Path, ref syncFolders, user);
            }
        }

        /// <summary>
        /// Fills a FolderType from a store or proxy Folder. IdOnly sets nothing but the ID; Default
        /// and AllProperties set the same counts, parent ID and display name; any other shape
        /// returns without even an ID. The ID is looked up by Name when the name contains '*', as
        /// proxy names such as 'root*' do, and by Path otherwise. Additional properties run last
        /// and may override the base values.
        /// </summary>
        private static void SetFolderProperties(FolderResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.Folder folder, ref FolderType folderType, string parentFolderPath, UserData user)
        {
            switch (shape.BaseShape)
            {
                case DefaultShapeNamesType.IdOnly:

                    break;
                case DefaultShapeNamesType.Default:
                    folderType.UnreadCount = folder.UnRead;
                    folderType.UnreadCountSpecified = true;
                    folderType.TotalCount = folder.TotalMessages;
                    folderType.TotalCountSpecified = true;
                    // Unlike the additional-property path, this expects SubFolders to be non-null.
                    folderType.ChildFolderCount = folder.SubFolders.Length;
                    folderType.ChildFolderCountSpecified = true;
                    // The parent ID comes from the parent of the folder's own path; the
                    // parentFolderPath argument is not used here.
                    folderType.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, ExchangeHelpers.ExtractParentFolderPath(folder.Path)) };
                    // Shows only the last segment of the translated name, e.g. 'Inbox\\Reports'
                    // gives 'Reports'.
                    folderType.DisplayName = folder.TranslatedName.Split('\\').Last();
                    break;
                case DefaultShapeNamesType.AllProperties:
                    folderType.UnreadCount = folder.UnRead;
                    folderType.UnreadCountSpecified = true;
                    folderType.TotalCount = folder.TotalMessages;
                    folderType.TotalCountSpecified = true;
                    folderType.ChildFolderCount = folder.SubFolders.Length;
                    folderType.ChildFolderCountSpecified = true;
                    folderType.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, ExchangeHelpers.ExtractParentFolderPath(folder.Path)) };
                    folderType.DisplayName = folder.TranslatedName.Split('\\').Last();
                    break;
                default:
                    // An unknown base shape returns before the FolderId is set.
                    return;
            }
            // E.g. a proxy named 'root*' is looked up under 'root*'; a mail folder
            // 'Inbox\\Reports' is looked up by that path.
            folderType.FolderId = new FolderIdType { Id = !folder.Name.Contains("*") ? HelperClasses.RemoteWrapper.GetFolderID(user, folder.Path) : HelperClasses.RemoteWrapper.GetFolderID(user, folder.Name), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
            if (shape.AdditionalProperties != null)
            {
                HandleAdditionalFolderProperties(shape.AdditionalProperties, folder, ref folderType, parentFolderPath, user);
            }
        }

        /// <summary>
        /// Fills a TasksFolderType. An empty ownerEmail means the caller's own list with 'tasks*'
        /// as ID and msgfolderroot as parent; otherwise the owner's shared list with the shared
        /// root as parent. Unlike SetFolderProperties, an unknown base shape still gets its
        /// FolderId.
        /// </summary>
        private static void SetTasksFolderProperties(FolderResponseShapeType shape, ref TasksFolderType tasksFolder, string ownerEmail, UserData user, ref int folderOrder, string sharedName)
        {
            switch (shape.BaseShape)
            {
                case DefaultShapeNamesType.IdOnly:
                    break;

                case DefaultShapeNamesType.Default:
                    tasksFolder.ChildFolderCount = 0;
                    tasksFolder.ChildFolderCountSpecified = true;
                    // TotalCount counts the tasks read for the caller's UserName.
                    tasksFolder.TotalCount = HelperClasses.RemoteWrapper.GetTasks(user, user.Domain, user.UserName, "").Events.Count;
                    tasksFolder.TotalCountSpecified = true;
                    if (string.IsNullOrEmpty(ownerEmail))
                    {
                        // The caller's own list always shows the GlobalStrings name here;
                        // HandleAdditionalTasksFolderProperties uses the view setting's name
                        // instead when DisplayName is asked for explicitly.
                        tasksFolder.DisplayName = HelperClasses.GlobalStrings.Tasks;
                        tasksFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") };
                    }
                    else
                    {
                        tasksFolder.DisplayName = sharedName;
                        tasksFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    }
                    tasksFolder.UnreadCount = 0;
                    tasksFolder.UnreadCountSpecified = true;
                    break;

                case DefaultShapeNamesType.AllProperties:
                    tasksFolder.ChildFolderCount = 0;
                    tasksFolder.ChildFolderCountSpecified = true;
                    tasksFolder.TotalCount = HelperClasses.RemoteWrapper.GetTasks(user, user.Domain, user.UserName, "").Events.Count;
                    tasksFolder.TotalCountSpecified = true;
                    if (string.IsNullOrEmpty(ownerEmail))
                    {
                        tasksFolder.DisplayName = HelperClasses.GlobalStrings.Tasks;
                        tasksFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") };
                    }
                    else
                    {
                        tasksFolder.DisplayName = sharedName;
                        tasksFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    }
                    tasksFolder.UnreadCount = 0;
                    tasksFolder.UnreadCountSpecified = true;
                    break;
            }
            if (string.IsNullOrEmpty(ownerEmail))
            {
                // The own list's ID carries a ChangeKey; the shared list's ID below does not.
                tasksFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "tasks*"), ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture)) };
            }
            else
            {
                tasksFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*\\" + ownerEmail + "|tasks*") };
            }
            // Runs after the base shape so explicitly requested properties override it.
            if (shape.AdditionalProperties != null)
            {
                HandleAdditionalTasksFolderProperties(shape.AdditionalProperties, ref tasksFolder, ownerEmail, user, ref folderOrder, sharedName);
            }
        }

        /// <summary>
        /// Fills a CalendarFolderType. An empty ownerEmail means one of the caller's calendars:
        /// 'calendar*' for the default one (uid null) or 'calendar*|uid' for another; otherwise the
        /// owner's shared calendar under the shared root. DisplayName is always sharedName, and an
        /// unknown base shape still gets its FolderId.
        /// </summary>
        private static void SetCalendarFolderProperties(FolderResponseShapeType shape, ref CalendarFolderType calendarFolder, string ownerEmail, UserData user, ref int folderOrder, string sharedName, string uid = null)
        {
            switch (shape.BaseShape)
            {
                case DefaultShapeNamesType.IdOnly:
                    break;
                case DefaultShapeNamesType.Default:
                    calendarFolder.ChildFolderCount = 0;
                    calendarFolder.ChildFolderCountSpecified = true;
                    calendarFolder.DisplayName = sharedName;
                    if (string.IsNullOrEmpty(ownerEmail))
                    {
                        calendarFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") };
                    }
                    else
                    {
                        calendarFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    }
                    break;
                case DefaultShapeNamesType.AllProperties:
                    calendarFolder.ChildFolderCount = 0;
                    calendarFolder.ChildFolderCountSpecified = true;
                    calendarFolder.DisplayName = sharedName;
                    if (string.IsNullOrEmpty(ownerEmail))
                    {
                        calendarFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") };
                    }
                    else
                    {
                        calendarFolder.ParentFolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    }
                    break;
            }
            if (string.IsNullOrEmpty(ownerEmail))
            {
                // A null uid selects the default calendar's 'calendar*' ID; any uid selects
                // 'calendar*|uid'.
                calendarFolder.FolderId = new FolderIdType { Id = uid == null ? HelperClasses.RemoteWrapper.GetFolderID(user, "calendar*") : HelperClasses.RemoteWrapper.GetFolderID(user, "calendar*|" + uid) };
                // Only the caller's own calendars get a ChangeKey.
                calendarFolder.FolderId.ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                // Shared calendars use the owner name in the path and carry no ChangeKey.
                calendarFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*\\" + ownerEmail + "|calendar*") };
            }
            if (shape.AdditionalProperties != null)
            {
                HandleAdditionalCalendarFolderProperties(shape.AdditionalProperties, ref calendarFolder, ownerEmail, user, ref folderOrder, sharedName, uid);
            }
        }

        /// <summary>
        /// Fills a ContactsFolderType for 'contacts*', 'globaladdresslist*' or a shared
        /// 'publicfoldersroot*\\owner|contacts*' path. The display name depends on the path and on
        /// whether sharedName has a value; the ID is always looked up by the given path.
        /// </summary>
        private static void SetContactsFolderProperties(FolderResponseShapeType shape, ref ContactsFolderType contactsFolder, string folderPath, string ownerUsername, UserData user, string sharedName)
        {
            switch (shape.BaseShape)
            {
                case DefaultShapeNamesType.IdOnly:
                    break;
                case DefaultShapeNamesType.Default:
                    contactsFolder.ChildFolderCount = 0;
                    contactsFolder.ChildFolderCountSpecified = true;
                    // Own contacts show the GlobalStrings name when sharedName is empty and
                    // sharedName otherwise.
                    if (folderPath == "contacts*" && sharedName.IsNullOrEmpty())
                    {
                        contactsFolder.DisplayName = HelperClasses.GlobalStrings.Contacts;
                    }
                    else if (folderPath == "contacts*" && sharedName.HasValue())
                    {
                        contactsFolder.DisplayName = sharedName;
                    }
                    else if (folderPath == "globaladdresslist*")
                    {
                        contactsFolder.DisplayName = "Global Address List";
                        // The address list gets read-only rights already with the base shape.
                        contactsFolder.EffectiveRights = new EffectiveRightsType { Delete = false, Modify = false, Read = true };
                    }
                    else if (folderPath.StartsWith("publicfoldersroot*\\"))
                    {
                        contactsFolder.DisplayName = sharedName;
                    }
                    contactsFolder.FolderClass = "IPF.Contact";
                    // Only 'contacts*' sits under msgfolderroot; every other path sits under the
                    // shared root.
                    contactsFolder.ParentFolderId = folderPath == "contacts*" ? new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") } : new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    break;
                case DefaultShapeNamesType.AllProperties:
                    contactsFolder.ChildFolderCount = 0;
                    contactsFolder.ChildFolderCountSpecified = true;
                    if (folderPath == "contacts*" && sharedName.IsNullOrEmpty())
                    {
                        contactsFolder.DisplayName = HelperClasses.GlobalStrings.Contacts;
                    }
                    else if (folderPath == "contacts*" && sharedName.HasValue())
                    {
                        contactsFolder.DisplayName = sharedName;
                    }
                    else if (folderPath == "globaladdresslist*")
                    {
                        contactsFolder.DisplayName = "Global Address List";
                        contactsFolder.EffectiveRights = new EffectiveRightsType { Delete = false, Modify = false, Read = true };
                    }
                    else if (folderPath.StartsWith("publicfoldersroot*\\"))
                    {
                        contactsFolder.DisplayName = sharedName;
                    }
                    contactsFolder.FolderClass = "IPF.Contact";
                    contactsFolder.ParentFolderId = folderPath == "contacts*" ? new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "msgfolderroot*") } : new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, "publicfoldersroot*") };
                    break;
            }
            // Set for every shape, including unknown ones.
            contactsFolder.FolderId = new FolderIdType { Id = HelperClasses.RemoteWrapper.GetFolderID(user, folderPath) };
            if (shape.AdditionalProperties != null)
            {
                HandleAdditionalContactsFolderProperties(shape.AdditionalProperties, ref contactsFolder, folderPath, ownerUsername, user, sharedName);
            }
        }

        /// <summary>
        /// Collects busy events for one user between two times. Reads the default calendar, parses
        /// it, and for every non-transparent event expands the occurrences in the range, cuts each
        /// to the range's dates, and keeps it unless it is a midnight-to-midnight span across days.
        /// Each kept occurrence becomes a new Event with a local start, its duration and its
        /// summary.
        /// </summary>
        private static List<EvbeDex.Standards.Calendaring.Event> GetTimes(string username, string domain, DateTime startdate, DateTime enddate, UserData user)
        {
            List<EvbeDex.Standards.Calendaring.Event> result = new List<EvbeDex.Standards.Calendaring.Event>();
            // An empty uid selects the user's default calendar; a null result yields an empty
            // list.
            CalendarData allEvents = HelperClasses.RemoteWrapper.GetCalendarEvents(user, domain, username, "");
            if (allEvents != null)
            {
                allEvents.ParseAllEvents();
                foreach (VCalendar calendar in allEvents.ParsedEvents)
                {
                    foreach (EvbeDex.Standards.Calendaring.Event evnt in calendar.EventList)
                    {
                        //they might not be required but if not theyre "Free" and
                        //we skip them
                        if (evnt.Transparent != Transparencies.Transparent)
                        {
                            // Looked up again for each non-transparent event; the time-zone index
                            // is taken from Global.CurrentUser, not from the calendar's owner.
                            int offset = HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                            foreach (DateTime range in evnt.DatesInRange(startdate, enddate, calendar, offset))
                            {
                                // MinValue entries from DatesInRange are skipped.
                                if (range != DateTime.MinValue)
                                {
                                    DateTime[] real_range = evnt.Constrain(range, startdate.Date, enddate.Date);
                                    // A null result from Constrain means the occurrence falls
                                    // outside the range's dates and is dropped.
                                    if (real_range != null)
                                    {
                                        // Drops spans whose start and end fall on different dates
                                        // and both sit exactly at midnight, e.g. a whole-day event
                                        // from midnight to midnight of the next day; a meeting
                                        // from 09:00 to 10:00 is kept.
                                        if (!(real_range[0].Date != real_range[1].Date && real_range[0].TimeOfDay == new TimeSpan(0, 0, 0) && real_range[1].TimeOfDay == new TimeSpan(0, 0, 0)))
                                        {

                                            real_range[0].Add(evnt.GetBias(real_range[0], offset));

                                            // The end is start plus the event's Duration, so
                                            // recurring occurrences keep the length of the
                                            // original event.
                                            result.Add(new EvbeDex.Standards.Calendaring.Event {
                                                DateStart = new DateTimeZone(real_range[0], "LOCAL"),
                                                DateEnd = new DateTimeZone(real_range[0].Add(evnt.Duration), "LOCAL"),
                                                Summary = evnt.Summary
                                            });
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies field updates to a mail folder. Only a display-name change has an effect: the ID
        /// entry is updated and the folder renamed by replacing the last path segment. Every other
        /// field is accepted and ignored.
        /// </summary>
        private static void UpdateFolderProperties(FolderChangeDescriptionType[] updates, string folderPath, UserData user)
        {
            // Re-reads the folder so the rename works on the path as the store reports it.
            folderPath = HelperClasses.RemoteWrapper.GetFolder(user, user.EmailAddress, folderPath).Path;
            foreach (FolderChangeDescriptionType update in updates)
            {
                if (update.GetType() == typeof(SetFolderFieldType))
                {
                    SetFolderFieldType convertedUpdate = (SetFolderFieldType)update;
                    if (convertedUpdate.Item.GetType() == typeof(PathToExtendedFieldType))
                    {
                        PathToExtendedFieldType convertedItem = (PathToExtendedFieldType)convertedUpdate.Item;
                    }
                    else if (convertedUpdate.Item.GetType() == typeof(PathToUnindexedFieldType))
                    {
                        UnindexedFieldURIType convertedItem = ((PathToUnindexedFieldType)convertedUpdate.Item).FieldURI;
                        switch (convertedItem)
                        {
                            case UnindexedFieldURIType.folderFolderId:
                                break;
                            case UnindexedFieldURIType.folderParentFolderId:
                                break;
                            case UnindexedFieldURIType.folderDisplayName:
                                // E.g. 'Inbox\\Old' with DisplayName 'New' becomes 'Inbox\\New';
                                // the new name comes from the change's Item1.
                                string[] pathArray = folderPath.Split('\\');
                                pathArray[pathArray.Length - 1] = convertedUpdate.Item1.DisplayName;
                                // The ID entry is updated before the rename, using the old path
                                // and the new display name.
                                HelperClasses.RemoteWrapper.UpdateFolderIDEntry(user, folderPath, convertedUpdate.Item1.DisplayName);
                                HelperClasses.RemoteWrapper.RenameFolder(user, user.EmailAddress, folderPath, string.Join("\\", pathArray));
                                break;
                            case UnindexedFieldURIType.folderTotalCount:
                                break;
                            case UnindexedFieldURIType.folderChildFolderCount:
                                break;
                            case UnindexedFieldURIType.folderFolderClass:
                                break;
                            case UnindexedFieldURIType.folderUnreadCount:
                                break;
                            case UnindexedFieldURIType.folderSearchParameters:
                                break;
                            case UnindexedFieldURIType.folderManagedFolderInformation:
                                break;
                            case UnindexedFieldURIType.folderPermissionSet:
                                break;
                            case UnindexedFieldURIType.folderEffectiveRights:
                                break;
                            case UnindexedFieldURIType.folderSharingEffectiveRights:
                                break;
                        }
                    }
                    else if (convertedUpdate.Item.GetType() == typeof(PathToIndexedFieldType))
                    {
                        PathToIndexedFieldType convertedItem = (PathToIndexedFieldType)convertedUpdate.Item;
                    }
                }
            }
        }

        /// <summary>
        /// Applies colour and display-name changes to one of the caller's personal calendars by
        /// editing its view setting; the settings are saved once at the end if anything changed.
        /// </summary>
        private static void UpdateCalendarFolderProperties(FolderChangeDescriptionType[] updates, UserData user, string folderPath)
        {
            // The default calendar's path has no '|', so its view is looked up with an empty UID.
            string uid = "";
            if (folderPath.Contains('|'))
            {
                uid = folderPath.Split('|')[1];
            }

            UserMailSettingsData settings = HelperClasses.Users.UserCache.GetUsersMailSettings(user, user.EmailAddress);
            // No matching view means every change below is skipped and nothing is saved.
            CalendarTaskViewSettings calViewSettings = settings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar && p.UID == uid);
            bool needSave = false;

            foreach (FolderChangeDescriptionType update in updates)
            {
                if (update.GetType() == typeof(SetFolderFieldType))
                {
                    SetFolderFieldType convertedUpdate = (SetFolderFieldType)update;
                    if (convertedUpdate.Item.GetType() == typeof(PathToExtendedFieldType))
                    {
                        PathToExtendedFieldType convertedItem = (PathToExtendedFieldType)convertedUpdate.Item;
                        if (!string.IsNullOrEmpty(convertedItem.PropertyName))
                        {
                            switch (convertedItem.PropertyName.ToLowerInvariant())
                            {
                                case "foldercolor":
                                    if (calViewSettings != null)
                                    {
                                        // The new colour is read from the first extended property
                                        // of the change's Item1.
                                        string color = convertedUpdate.Item1.ExtendedProperty[0].Item as string;
                                        if (!color.IsNullOrEmpty())
                                        {
                                            // Normalises the colour: 'FFAA00' becomes '#FFAA00',
                                            // and '#112233FF' is cut to '#112233'.
                                            if (!color.StartsWith("#"))
                                            {
                                                color = "#" + color;
                                            }
                                            if (color.Length > 7)
                                            {
                                                color = color.Substring(0, 7);
                                            }
                                            calViewSettings.CalendarViewColor = color;
                                            needSave = true;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else if (convertedUpdate.Item.GetType() == typeof(PathToUnindexedFieldType))
                    {
                        UnindexedFieldURIType convertedItem = ((PathToUnindexedFieldType)convertedUpdate.Item).FieldURI;
                        switch (convertedItem)
                        {
                            case UnindexedFieldURIType.folderDisplayName:
                                if (calViewSettings != null)
                                {
                                    // Renaming a calendar only changes its FriendlyName; the
                                    // stored calendar and its ID keep their uid.
                                    calViewSettings.FriendlyName = convertedUpdate.Item1.DisplayName;
                                    needSave = true;
                                }
                                break;
                        }
                    }
                    else if (convertedUpdate.Item.GetType() == typeof(PathToIndexedFieldType))
                    {
                        PathToIndexedFieldType convertedItem = (PathToIndexedFieldType)convertedUpdate.Item;
                    }
                }
            }

            // Saving once after all updates means several changes to the same calendar cost one
            // settings write.
            if (needSave)
            {
                HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
            }
        }

        #endregion
    }
}
