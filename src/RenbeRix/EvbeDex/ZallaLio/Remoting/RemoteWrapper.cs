/*
 * Wraps calls to the mail server's RemoteMail, RemoteServers and RemoteSpool methods so that a
 * session time-out is handled by logging in again and repeating the call once. Most wrappers send
 * the UserData's sessionStr with the call; on SessionTimeOutException they call Login with that
 * user's stored credentials and repeat the identical call with the fresh session. If the repeated
 * call fails too, the exception reaches the caller. Login and the sysadmin credential methods
 * share one keying scheme: a key string from the server is hashed to seed a Random, and that
 * Random keys a CryptographyHelper. Higher-level methods build on the wrappers with
 * read-modify-write cycles over settings, address books, lists and folders, and several of them
 * refresh UserCache after a successful change.
 */
using System;
using System.Net;
using System.Web.SessionState;
using System.Collections;
using System.Globalization;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using RenbeRix;
using RenbeRix.HelperClasses.Sharing;
using MessageData = ZallaLio.Config.Messages.MessageData;
using MessagePartData = ZallaLio.Config.Messages.MessagePartData;
using CalendarData = ZallaLio.Config.Calendaring.CalendarData;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using FolderInfo = EvbeDex.ZallaLio.MailStore.FolderInfo;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using ContentFilterGroup = ZallaLio.Config.ContentFilters.ContentFilterGroup;
using MessageArchiveRule = ZallaLio.Config.MessageArchive.MessageArchiveRule;
using CalendarLookup = ZallaLio.Config.Calendaring.CalendarLookup;
using ZallaLio.RemoteInterface.DataClasses;
using DeleteOptionType = ZallaLio.Config.DeleteOptionType;
using ZallaLio.Config.Exceptions;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Wraps all remote calls in another calll that will retry the remote call
    /// if the session has timed out.
    /// </summary>
    public class RemoteWrapper
    {
        /// <summary>
        /// Logs into the remote
        /// </summary>
        /// <param name="userName">User name for the login</param>
        /// <param name="password">Password for the login</param>
        /// <returns>A user data object that contains a session string</returns>
        public static UserData Login(string userName, string password)
        {
            // The server issues a session string first. Its Base64 bytes, mapped one byte per char
            // by BytesToString, become the key for encrypting both credentials. The untouched
            // session string is then passed to RemoteMail.Login together with the encrypted bytes.
            string sessionStr = RemoteMail.InitializeSession();
            string key = BytesToString(Convert.FromBase64String(sessionStr));
            // Each Encrypt call builds a new helper from a newly seeded Random. The user name and
            // the password are therefore both encoded from the same starting key state, rather
            // than the password continuing where the user name left off.
            byte[] userBytes = Encrypt(key, userName);
            byte[] passBytes = Encrypt(key, password);
            // The UserData returned here supplies the sessionStr that every other wrapper in this
            // class sends with its remote call.
            return RemoteMail.Login(sessionStr, userBytes, passBytes);
        }

        public static DomainData GetDomain(UserData userData, string domainName)
        {
            // Both the normal path and the retry path overwrite this starting value with the
            // server's result, so it is only the value held before the first call.
            DomainData domain = DomainData.Empty;

            try
            {
                domain = RemoteMail.GetDomain(userData.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                // System administrators log in again with their bare user name; everyone else logs
                // in with user@domain. For example, user name "u" in domain "d" logs in as "u@d",
                // while a system admin "u" stays "u".
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                // The parameter is reassigned, so the new session exists only inside this call.
                // The retry below uses it, but the caller's UserData still holds the old session
                // string, and later calls with that object start from the old session again.
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                // A second failure on this repeated call, including another time-out, is not
                // caught here and propagates to the caller.
                domain = RemoteMail.GetDomain(userData.sessionStr, domainName);
            }
            return domain;
        }

        public static void UpdateBayesianStatistics(UserData userData)
        {
            try
            {
                // Only the session string is sent; the call takes no other arguments.
                RemoteMail.UpdateBayesianStatistics(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // The retry uses the same admin-aware login-name rule as GetDomain.
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                RemoteMail.UpdateBayesianStatistics(userData.sessionStr);
            }
        }

        public static void ReportSpam(UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                // The message is identified by three values together: mailbox address, folder name
                // and uid. The same three are resent unchanged on the retry.
                RemoteMail.ReportSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
            catch (SessionTimeOutException)
            {
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                RemoteMail.ReportSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
        }

        public static void ReportNotSpam(UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                // The remote method called here is ReportAsNotSpam. Apart from that name, this
                // method follows ReportSpam exactly, including the admin-aware login name on
                // retry.
                RemoteMail.ReportAsNotSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
            catch (SessionTimeOutException)
            {
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                RemoteMail.ReportAsNotSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
        }

        public static void SaveDraftMessage(UserData userData, string emailAddress, string messageText)
        {
            try
            {
                // messageText is passed to the server exactly as given. No header decoding is done
                // on this path, unlike the read paths that run DecodeMessageInfo.
                RemoteMail.SaveDraftMessage(userData.sessionStr, emailAddress, messageText);
            }
            catch (SessionTimeOutException)
            {
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                RemoteMail.SaveDraftMessage(userData.sessionStr, emailAddress, messageText);
            }
        }

        public static DomainData[] ListDomains(UserData userData, string searchStr)
        {
            // The result stays null only if the server itself returns null; a failure on the retry
            // throws rather than returning null.
            DomainData[] returnVal = null;

            try
            {
                returnVal = RemoteMail.ListDomains(userData.sessionStr, searchStr);
            }
            catch(Exception)
            {
                // This catch accepts any exception, not only a time-out. A failed search is
                // therefore also repeated once after a fresh login.
                string userNameToLogin = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userNameToLogin, userData.password);
                returnVal = RemoteMail.ListDomains(userData.sessionStr, searchStr);
            }
            return returnVal;
        }


        private static byte[] Encrypt(string key, string encryptStr)
        {
            // The string goes through StringToBytes first, so only the low 8 bits of each char are
            // encrypted. For example, the char U+0101 contributes the byte 0x01.
            return Encrypt(key, StringToBytes(encryptStr));
        }

        private static byte[] Encrypt(string key, byte[] encryptBytes)
        {
            CryptographyHelper cryptHelper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            // The key string's hash code seeds the Random that is handed to SetKey. The same key
            // string gives the same seed, and so the helper is keyed the same way each time.
            Random rnd = new Random(key.GetHashCode());
            cryptHelper.SetKey(ref rnd);
            return cryptHelper.Encode(encryptBytes);
        }

        private static byte[] Decrypt(string key, string decryptStr)
        {
            // Same narrowing of chars to bytes as the string overload of Encrypt.
            return Decrypt(key, StringToBytes(decryptStr));
        }
        private static byte[] Decrypt(string key, byte[] decryptBytes)
        {
            // The helper is built exactly as Encrypt builds it, with the same method and the same
            // seeding from the key's hash code. Decode is then applied to the bytes.
            CryptographyHelper cryptHelper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            Random rnd = new Random(key.GetHashCode());
            cryptHelper.SetKey(ref rnd);
            return cryptHelper.Decode(decryptBytes);
        }

        private static byte[] StringToBytes(string convertStr)
        {
            // Produces one byte per char by keeping only the low 8 bits. "Ab" becomes {0x41,
            // 0x62}, and a char above 255 loses its high byte. An empty string gives an empty
            // array; a null string throws when Length is read.
            byte[] returnVal = new byte[convertStr.Length];

            for(int i=0; i < convertStr.Length; i ++)
                returnVal[i] = (byte)convertStr[i];
            return returnVal;
        }

        private static string BytesToString(byte[] bytes)
        {
            // Reverses StringToBytes for chars 0 to 255: each byte becomes the char with the same
            // code, so {0x41, 0x62} gives "Ab". The result is built by repeated concatenation,
            // creating one new string per byte.
            string returnVal = "";
            foreach (byte charVal in bytes)
            {
                returnVal += (char)charVal;
            }
            return returnVal;
        }
        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="fromAddress">Address the message is from</param>
        /// <param name="recepiants">Address the message is to</param>
        /// <param name="messageText">The text of the message</param>
        public static void SendMessage(UserData userData, string fromAddress, string[] recipients, string messageText)
        {
            try
            {
                // The recipients array and the full message text are resent unchanged if the first
                // attempt times out.
                RemoteMail.SendMessage(userData.sessionStr, fromAddress, recipients, messageText);
            }
            catch (SessionTimeOutException)
            {
                // From here on, retries log in with the user's EmailAddress instead of using the
                // admin-aware name rule of the methods above.
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.SendMessage(userData.sessionStr, fromAddress, recipients, messageText);
            }
        }

        /// <summary>
        /// Retrieves the list of messages for the specified user
        /// </summary>
        /// <param name="emailAddress">Email address to get messages for</param>
        /// <param name="folder">Folder to get messages for</param>
        /// <returns>A message list contianing the messages in the folder</returns>
        public static MessageListing GetMessageList(UserData userData, string emailAddress, string folder)
        {
            // Holds the listing from whichever attempt succeeded. A null listing from the server
            // would throw in the decode loop below.
            MessageListing messageList = null;
            try
            {
                messageList = RemoteMail.GetMessageList(userData.sessionStr, emailAddress, folder);
            }
            catch (SessionTimeOutException)
            {
                // This path always logs in as userName@domain, with no exception for system
                // administrators.
                string userName = userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userName, userData.password);
                messageList = RemoteMail.GetMessageList(userData.sessionStr, emailAddress, folder);
            }

            // Each entry's From and Subject are decoded in place before returning, so callers get
            // converted header text rather than the server's raw values.
            foreach (MessageInfo msg in messageList.MessageInfoList)
            {
                DecodeMessageInfo(msg);
            }

            return messageList;
        }
        
        public static MessageListing GetMessageList(UserData userData, string ownerEmail, string folder, int startIndex, int count, MessageSortType sortType, bool SortAscending)
        {
            // MessageSortType.None is changed to Date before the call. The server therefore never
            // receives None from this overload, and the retry sends the mapped value too.
            if (sortType == MessageSortType.None)
                sortType = MessageSortType.Date;
            MessageListing messageList = null;
            try
            {
                // The caller's own address is sent first and ownerEmail second. These are followed
                // by startIndex and count, which select the page, and then by the sort settings.
                messageList = RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, ownerEmail, folder, startIndex, count, sortType, SortAscending);
            }
            catch (SessionTimeOutException)
            {
                string userName = userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(userName, userData.password);
                messageList = RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, ownerEmail, folder, startIndex, count, sortType, SortAscending);
            }

            // Same in-place header decoding as the overload above.
            foreach (MessageInfo msg in messageList.MessageInfoList)
            {
                DecodeMessageInfo(msg);
            }

            return messageList;
        }

        public static MessageListing GetMessageList(UserData userData, string folder, int startIndex, int count, MessageSortType sortType, bool SortAscending)
        {
            // Sends the caller's address as both requester and owner and passes sortType
            // unchanged. The listing is returned without header decoding and without a time-out
            // retry, unlike the overloads that map None to Date.
            return RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, userData.EmailAddress, folder, startIndex, count, sortType, SortAscending);
        }

        public static Folder[] ListFolders(UserData usr,string email)
        {
            // Non-recursive listing. ListFolders_Inner applies the case-insensitive sort and the
            // fallback for duplicate names.
            return ListFolders_Inner(usr, email, false);
        }
        public static Folder[] ListFoldersRecursively(UserData usr, string email)
        {
            // Same as ListFolders, but asks the server for the recursive listing.
            return ListFolders_Inner(usr, email, true);
        }

        private static Folder[] ListFolders_Inner(UserData usr, string email, bool recursive)
        {
            // Fetches the folder list. If all lowercased names are distinct, it rewrites the same
            // array in alphabetical order of those names; otherwise the server's order is kept.
            // For example, Inbox, archive, Sent comes back as archive, Inbox, Sent.
            Folder[] folderList = null;
            try
            {
                folderList = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                folderList = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            // Set when any Add fails. SortedList rejects duplicate keys, so this happens when two
            // names lowercase alike, such as "Work" and "work"; a null Name also ends up here.
            // Once set, folderList is returned in server order.
            bool sorted = false;
            // Capacity is sized to the folder count. The keys are lowercased names, so the order
            // ignores case.
            SortedList sortedFolders = new SortedList(folderList.Length);
            foreach (Folder folder in folderList)
            {
                try
                {
                    sortedFolders.Add(folder.Name.ToLower(), folder);
                }
                catch
                {
                    sorted = true;
                }
            }

            if (!sorted)
            {
                int folderIndex = 0;

                // SortedList.Values enumerates in key order, and the list holds one entry per
                // folder. The loop therefore overwrites every slot of folderList in place.
                foreach (Folder folder in sortedFolders.Values)
                {
                    folderList[folderIndex++] = folder;
                }
                // Only the temporary index is released here; the caller receives folderList
                // itself.
                sortedFolders.Clear();
                sortedFolders = null;
            }

            return folderList;
        }

        private static RenbeRix.HelperClasses.Sharing.SFolder[] ListFolders_Inner1(UserData usr, string email, bool recursive)
        {
            // Fetches and sorts exactly as ListFolders_Inner does. It then wraps each folder for
            // the sharing helper classes.
            Folder[] folderList = null;
            try
            {
                folderList = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                folderList = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            bool sorted = false;
            SortedList sortedFolders = new SortedList(folderList.Length);
            foreach (Folder folder in folderList)
            {
                try
                {
                    sortedFolders.Add(folder.Name.ToLower(), folder);
                }
                catch
                {
                    sorted = true;
                }
            }

            if (!sorted)
            {
                int folderIndex = 0;

                foreach (Folder folder in sortedFolders.Values)
                {
                    folderList[folderIndex++] = folder;
                }
                sortedFolders.Clear();
                sortedFolders = null;
            }

            // Each Folder, in its final order, becomes an SFolder built from the folder, a null
            // second argument and the folder's own Path.
            RenbeRix.HelperClasses.Sharing.SFolder[] returnFolders = new RenbeRix.HelperClasses.Sharing.SFolder[folderList.Length];
            for (int i = 0; i < folderList.Length; i++)
			{

			    returnFolders[i] = new SFolder(folderList[i],null,folderList[i].Path);
			}

            return returnFolders;
        }

        /// <summary>
        /// Gets a message
        /// </summary>
        /// <param name="emailAddress">Email address to get the message for</param>
        /// <param name="folder">Folder to get the message for</param>
        /// <param name="uid">UNIQUE ID of the message</param>
        /// <returns>A MessageData object</returns>
        public static MessageData GetMessage(UserData usr, string ownerEmail, string folder, uint uid)
        {
            // Any exception inside this block becomes a placeholder message instead of being
            // thrown. That includes a non-time-out error, a second failure after re-login, or a
            // null message reaching DecodeMessageData.
            try
            {
                MessageData msg = null;

                try
                {
                    msg = RemoteMail.GetMessage(usr.sessionStr, ownerEmail, folder, uid);
                }
                catch (SessionTimeOutException)
                {
                    usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                    msg = RemoteMail.GetMessage(usr.sessionStr, ownerEmail, folder, uid);
                }

                // Header fields are decoded in place on the returned object before the caller sees
                // it.
                DecodeMessageData(msg);
                return msg;
            }
            catch
            {
                // The placeholder is a single text/plain main part whose text is a resource
                // string. Callers can render it like a real message without checking for null.
                MessageData errorMessage = new MessageData();
                errorMessage.mainPart.type = "text";
                errorMessage.mainPart.subType = "plain";
                errorMessage.mainPart.text = ResourceManager.GetGlobalResourceString("HelperClasses.RemoteWrapper_MessageDoesNotExist");//"The message you have requested does not exist.";
                return errorMessage;
            }
        }

        private static void DecodeMessageData(MessageData msg)
        {
            // Runs to, from, subject and cc through FindAndDecodeWords and stores each result back
            // on the same object. The body parts are left untouched. A null msg throws here, and
            // GetMessage's outer catch turns that into the placeholder.
            msg.to = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.to);
            msg.from = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.from);
            msg.subject = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.subject);
            msg.cc = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.cc);
        }

        private static void DecodeMessageInfo(MessageInfo msg)
        {
            // Only From and Subject are rewritten for listing entries. The object is changed in
            // place, so the caller's reference sees the result.
            msg.From = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.From);
            msg.Subject = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.Subject);
        }

        /// <summary>
        /// Adds an alias forwarding entry
        /// </summary>
        /// <param name="domain">Domain that contains the alias</param>
        /// <param name="forwardData">Forward data object containing the alias information</param>
        public static void AddAlias(UserData userData, string domain, AliasData forwardData)
        {
            try
            {
                // forwardData is sent as given; on retry the same object is sent again.
                RemoteMail.AddAlias(userData.sessionStr, domain, forwardData);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.AddAlias(userData.sessionStr, domain, forwardData);
            }
        }

        /// <summary>
        /// Deletes an alias forwarding entry
        /// </summary>
        /// <param name="domain">Domain that contains the alias</param>
        /// <param name="forwardName">Alias being used</param>
        public static void DeleteAlias(UserData userData, string domain, string forwardName)
        {
            try
            {
                // The alias is named by domain and forwardName; no existence check is made before
                // the call.
                RemoteMail.DeleteAlias(userData.sessionStr, domain, forwardName);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.DeleteAlias(userData.sessionStr, domain, forwardName);
            }
        }

        /// <summary>
        /// Updates an alias forwarding entry
        /// </summary>
        /// <param name="domain">Domain that contains the alias</param>
        /// <param name="forwardData">Forward data object containing the alias information</param>
        public static void UpdateAlias(UserData userData, string domain, AliasData forwardData)
        {
            try
            {
                // Catches any exception, not just a time-out, so a rejected update is also
                // repeated once after re-login.
                RemoteMail.UpdateAlias(userData.sessionStr,domain,forwardData);
            }
            catch(Exception)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress,userData.password);
                RemoteMail.UpdateAlias(userData.sessionStr, domain, forwardData);
            }
        }

        /// <summary>
        /// Gets the MIME type for file type
        /// </summary>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        public static string GetMIMEType(UserData usr, string fileExt)
        {
            try
            {
                // Returns straight from inside the try. On a time-out, the retry's result is
                // returned instead.
                return RemoteMail.GetMIMEType(usr.sessionStr, fileExt);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetMIMEType(usr.sessionStr, fileExt);
            }
        }

        public static MessageListing GetMessageList(UserData usr,string email, string folderName, MessageSortType sortType, bool SortAscending)
        {
            // None is mapped to Date here as well, so the server receives a concrete sort type.
            if (sortType == MessageSortType.None)
                sortType = MessageSortType.Date;
            MessageListing messageList = null;
            try
            {
                // Calls the five-argument server overload, which takes no paging values.
                messageList = RemoteMail.GetMessageList(usr.sessionStr,email,folderName,sortType,SortAscending);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                messageList = RemoteMail.GetMessageList(usr.sessionStr,email,folderName,sortType,SortAscending);
            }

            // Entries are decoded in place, the same as in the other listing overloads.
            foreach (MessageInfo msg in messageList.MessageInfoList)
            {
                DecodeMessageInfo(msg);
            }

            return messageList;
        }

        public static void StoreMessageFlags(UserData usr, string email, string folder, uint messageID, MessageFlagsUpdateData flags)
        {
            try
            {
                // flags carries one update value per flag. MarkMessageAsDeleted builds one of
                // these with IsDeleted and IsSeen set to True.
                RemoteMail.StoreMessageFlags(usr.sessionStr,email,folder,messageID,flags);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.StoreMessageFlags(usr.sessionStr,email,folder,messageID,flags);
            }
        }

        public static void ExpungeMessages(UserData usr, string email, string folder)
        {
            try
            {
                // Acts on the whole folder rather than one uid. DeleteMessages calls it after
                // flagging messages.
                RemoteMail.ExpungeMessages(usr.sessionStr,email,folder);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.ExpungeMessages(usr.sessionStr, email, folder);
            }
        }

        /// <summary>
        /// Adds a folder to the folder specified
        /// </summary>
        /// <param name="email"></param>
        /// <param name="folder"></param>
        public static void AddFolder(UserData usr,string email, string folder)
        {
            // Loads the current non-recursive folder list (that call has its own time-out retry).
            // A name matching an existing folder, ignoring case, is refused: adding "inbox" when
            // "Inbox" exists throws before any server call.
            Folder[] folderList = ListFolders(usr, email);
            string folderNameLower = folder.ToLower();

            foreach(Folder f in folderList)
            {
                if (folderNameLower == f.Name.ToLower())
                    throw new Exception("A folder by that name already exists");
            }

            try
            {
                RemoteMail.AddFolder(usr.sessionStr,email,folder);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddFolder(usr.sessionStr,email,folder);
            }
            
            // The cached folder names for this mailbox are refreshed only after the add succeeds.
            // After a retry, usr here is the re-logged-in object.
            UserCache.UpdateFolderNames(usr, email);
        }


        /// <summary>
        /// Deletes a folder from the folder specified
        /// </summary>
        /// <param name="email"></param>
        /// <param name="folder"></param>
        public static void DeleteFolder(UserData usr, string email, string folder)
        {
            try
            {
                // No check for existence or contents is made on this side; the server decides
                // whether the delete succeeds.
                RemoteMail.DeleteFolder(usr.sessionStr,email,folder);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteFolder(usr.sessionStr,email,folder);
            }
            
            // The folder name cache is refreshed after the delete, as in AddFolder and
            // RenameFolder.
            UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Gets the contents of the specified message part
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the message</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">Message ID</param>
        /// <param name="partID">Part to get the contents of</param>
        /// <returns>The requested part</returns>
        public static MessagePartData GetMessagePart(UserData usr, string email, string folder, uint uid, int partID)
        {
            MessagePartData messagePart = null;
            try
            {
                // The part comes back exactly as the server sends it, with no header decoding,
                // unlike GetMessage.
                messagePart = RemoteMail.GetMessagePart(usr.sessionStr, email, folder, uid, partID);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                messagePart = RemoteMail.GetMessagePart(usr.sessionStr, email, folder, uid, partID);
            }

            return messagePart;
        }

        /// <summary>
        /// Marks a message as being deleted
        /// </summary>
        /// <param name="usr">User making this request</param>
        /// <param name="email">Owner of the message</param>
        /// <param name="folder">Folder of the message</param>
        /// <param name="uid">Message ID to mark as deleted</param>
        private static void MarkMessageAsDeleted(UserData usr, string email, string folder, uint uid)
        {
            // Sets the deleted flag and the seen flag in one update, so a deleted message is also
            // marked read. Flags not assigned here keep whatever value the new object starts with.
            MessageFlagsUpdateData flags = new MessageFlagsUpdateData();
            flags.IsDeleted = MessageFlagUpdateType.True;
            flags.IsSeen = MessageFlagUpdateType.True;
            try
            {
                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, uid, flags);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, uid, flags);
            }
        }


        /// <summary>
        /// Copies a message from one folder to another.
        /// </summary>
        /// <param name="usr">User making this request</param>
        /// <param name="sourceOwnerEmail">Email address of the message to copy.</param>
        /// <param name="sourceFolder">Folder to copy the message from.</param>
        /// <param name="messageID">UID of the message to copy.</param>
        /// <param name="destFolder">Folder to move the message to.</param>
        public static void CopyMessage(UserData usr, string sourceOwnerEmail, string sourceFolder, uint messageID,
                                       string destFolder, string destOwnerEmail)
        {
            try
            {
                // All four names are lowercased before use. The comparison below therefore ignores
                // case, and the lowercased values are what the server receives, on the retry as
                // well, because the parameters keep their new values. For example, "Inbox" and
                // "INBOX" for the same owner cause an early return.
                sourceOwnerEmail = sourceOwnerEmail.ToLower();
                destOwnerEmail = destOwnerEmail.ToLower();
                sourceFolder = sourceFolder.ToLower();
                destFolder = destFolder.ToLower();

                //Added for bug: 16218. If folder and email are the same, don't even try to move the message.
                if (sourceOwnerEmail == destOwnerEmail && sourceFolder == destFolder)
                    return;

                // The server method's argument order is source owner, source folder, destination
                // owner, destination folder, then the uid. This differs from the parameter order
                // of this method.
                RemoteMail.CopyMessage(usr.sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.CopyMessage(usr.sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
            }
        }

        /// <summary>
        /// Moves a message from one folder to another
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="sourceOwnerEmail"></param>
        /// <param name="sourceFolder"></param>
        /// <param name="messageID"></param>
        /// <param name="destFolder"></param>
        /// <param name="destOwnerEmail"></param>
        public static void MoveMessage(UserData usr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID)
        {
            // A move is a copy followed by DeleteMessage on the source with DoNotMove set. Under
            // the move-to-deleted option, the source is therefore flagged and expunged rather than
            // moved into Deleted Items.
            bool success = false;
            try
            {
                // CopyMessage already retries once on a session time-out.
                CopyMessage(usr, sourceOwnerEmail, sourceFolder, messageID, destFolder, destOwnerEmail);
                success = true;
            }
            catch
            {
                // Any failure of the copy, not only a time-out, leads to a fresh login and a
                // second copy attempt. If that attempt also throws, nothing is deleted.
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                CopyMessage(usr, sourceOwnerEmail, sourceFolder, messageID, destFolder, destOwnerEmail);
                success = true;
            }

            // This point is reached only after a copy call returned: both branches set the flag,
            // and a throw skips past here.
            if (success)
            {
                DeleteMessage(usr, sourceOwnerEmail, sourceFolder, messageID, true);
            }
        }

        /// <summary>
        /// Renames the folder specified
        /// </summary>
        /// <param name="email">Owner of the folder</param>
        /// <param name="folder">Folder to rename</param>
        /// <param name="newFolderName">New folder name</param>
        public static void RenameFolder(UserData usr,string email, string folder, string newFolderName)
        {
            // A clash is any other folder whose name equals newFolderName ignoring case. The
            // folder being renamed is excluded, so a case-only rename such as "projects" to
            // "Projects" passes the check.
            Folder[] folderList = ListFolders(usr, email);
            string folderNameLower = newFolderName.ToLower();

            foreach(Folder f in folderList)
            {
                if (folderNameLower == f.Name.ToLower() && folder.ToLower() != f.Name.ToLower())
                    throw new Exception("A folder by that name already exists");
            }

            try
            {
                RemoteMail.RenameFolder(usr.sessionStr,email,folder,newFolderName);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.RenameFolder(usr.sessionStr,email,folder,newFolderName);
            }
            
            // After a successful rename, the folder name cache is refreshed using the session that
            // actually succeeded.
            UserCache.UpdateFolderNames(usr,email);
        }

        /// <summary>
        /// Searches the current users mailbox and returns the results as an array of message info objects
        /// </summary>
        /// <param name="email">Mailbox to search (current folder)</param>
        /// <param name="folder">Folder to search</param>
        /// <param name="searchType">Type of search to perform</param>
        /// <param name="searchString">Text to look for in the search</param>
        /// <param name="unreadOnly">If only unread messages should be returned</param>
        /// <returns>Array of messages that match the search criteria</returns>
        public static MessageInfo[] SearchMailbox(UserData usr, string email, string folder, MailboxSearchType searchType, string searchString, bool unreadOnly)
        {
            MessageInfo[] messages = null;
            // The server fills totalCount by reference, but it is not returned; callers receive
            // only the matching messages.
            int totalCount = 0;
            try
            {
                // unreadOnly becomes the filter string "unread" or an empty string. The other
                // fixed arguments, 0, -1 and -1, are sent the same way on both attempts.
                messages = RemoteMail.SearchMailbox(usr.sessionStr, email, folder, searchType, searchString, 0, unreadOnly ? "unread" : "", -1, -1, ref totalCount);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                messages = RemoteMail.SearchMailbox(usr.sessionStr, email, folder, searchType, searchString, 0, unreadOnly ? "unread" : "", -1, -1, ref totalCount);
            }

            // Each result's From and Subject are decoded in place. A null result array would throw
            // here.
            foreach (MessageInfo msg in messages)
            {
                DecodeMessageInfo(msg);
            }

            return messages;
        }

        public static MessageInfo[] SearchMappedMailbox(UserData usr, string requestingUser, string folderOwner, string folder, MailboxSearchType searchType, string searchString, bool unreadOnly)
        {
            MessageInfo[] messages = null;
            try
            {
                // Names the requesting user and the folder owner explicitly instead of using usr's
                // address. It sends no paging or count arguments.
                messages = RemoteMail.SearchMappedMailbox(usr.sessionStr, requestingUser, folderOwner, folder, searchType, searchString, unreadOnly ? "unread" : "");
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                messages = RemoteMail.SearchMappedMailbox(usr.sessionStr, requestingUser, folderOwner, folder, searchType, searchString, unreadOnly ? "unread" : "");
            }

            foreach (MessageInfo msg in messages)
            {
                DecodeMessageInfo(msg);
            }

            return messages;
        }

        /// <summary>
        /// Gets the list of users from the specified domain
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domainName">Domain to get users for</param>
        /// <returns>An array of user objects</returns>
        public static UserData[] ListUsers(UserData usr, string domainName)
        {
            UserData[] data = null;
            try
            {
                // The UserData array from the server is returned unchanged, with no filtering or
                // sorting.
                data = RemoteMail.ListUsers(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                data = RemoteMail.ListUsers(usr.sessionStr, domainName);
            }

            return data;
        }

        /// <summary>
        /// Gets the list of users from the specified domain
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domainName">Domain to get users for</param>
        /// <param name="searchString">Specified search parameters used to retrieve users</param>
        /// <returns>An array of user objects</returns>
        public static UserData[] ListUsers(UserData usr, string domainName, string searchString)
        {
            UserData[] data = null;
            try
            {
                // The search string is passed to the server as given; matching happens remotely.
                data = RemoteMail.ListUsers(usr.sessionStr, domainName, searchString);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                data = RemoteMail.ListUsers(usr.sessionStr, domainName, searchString);
            }

            return data;
        }

        #region Address Book
        /// <summary>
        /// Gets a contact from the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <param name="id">ID of the contact</param>
        /// <returns></returns>
        public static ContactData GetContactFromAddressBook(UserData usr, string email, string id)
        {
            try
            {
                // Looks up a single contact by id on the server. GetContact, further down, instead
                // loads the whole book and scans it for a guid.
                return RemoteMail.GetContactFromAddressBook(usr.sessionStr, email, id);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetContactFromAddressBook(usr.sessionStr, email, id);
            }
        }


        /// <summary>
        /// Removes a contact from the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <param name="id">ID of the contact</param>
        public static void DeleteContactFromAddressBook(UserData usr, string email, string id)
        {
            try
            {
                // Deletes by id on the server, without rewriting the whole address book as
                // DeleteContact does.
                RemoteMail.DeleteContactFromAddressBook(usr.sessionStr, email, id);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteContactFromAddressBook(usr.sessionStr, email, id);
            }
        }

        /// <summary>
        /// Adds a contact to the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <param name="cd">Contact to add</param>
        public static void AddContactToAddressBook(UserData usr, string email, ContactData cd)
        {
            try
            {
                // Adds the contact on the server; no guid check or duplicate check is made here.
                RemoteMail.AddContactToAddressBook(usr.sessionStr, email, cd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddContactToAddressBook(usr.sessionStr, email, cd);
            }
        }
        /// <summary>
        /// Gets the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <param name="contacts">Returns the list of contacts</param>
        /// <param name="groups">Returns list of groups</param>
        /// <param name="favorites">Returns favorite addresses</param>
        public static void GetAddressBook(UserData usr, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
        {
            try
            {
                // All three out parameters are assigned by the remote call. If the retry also
                // fails, the exception means the caller never reads them.
                RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites);
            }
        }
        /// <summary>
        /// Gets the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <returns></returns>
        [Obsolete]
        public static ContactData[] GetAddressBook(UserData usr, string email)
        {
            // groups and favorites are fetched but discarded; only the contacts are returned.
            ContactData[] addressBook = null;
            ContactGroupData[] groups;
            ContactGroupData favorites;
            try
            {
                RemoteMail.GetAddressBook(usr.sessionStr, email, out addressBook, out groups, out favorites);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.GetAddressBook(usr.sessionStr, email, out addressBook, out groups, out favorites);
            }

            // Every contact must have a non-blank guid. The first one with an empty or whitespace
            // guid aborts the call with an exception naming its full name and email. A null list
            // or a null guid throws a NullReferenceException here instead.
            foreach (ContactData cd in addressBook)
            {
                if (cd.guid.Trim().Length == 0)
                    throw new Exception("Missing guid for '" + cd.fullName + "' (" + cd.email + ")");
            }
            return addressBook;
        }
        /// <summary>
        /// Sets the address book
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the address book</param>
        /// <param name="addressBook">Contacts to set</param>
        [Obsolete]
        public static void SetAddressBook(UserData usr, string email, ContactData[] addressBook)
        {
            try
            {
                // Sends null for groups and favorites; what the server stores for those is decided
                // remotely.
                RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, null, null);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, null, null);
            }
        }


        public static void SetAddressBook(UserData usr, string email, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
        {
            try
            {
                // Writes contacts, groups and favorites together in one call. DeleteContact uses
                // this to write back what it read.
                RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, groups, favorites);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, groups, favorites);
            }
        }

        public static void DeleteContact(UserData usr, string email, string guid)
        {
            // Read-modify-write: loads the full book, keeps every contact whose guid differs by
            // exact, case-sensitive comparison, and writes contacts, groups and favorites back.
            // All contacts sharing the guid are removed, and an unknown guid rewrites the book
            // unchanged.
            ContactData[] addressBook;
            ContactGroupData[] groups;
            ContactGroupData favorites;

            // Changes made elsewhere between this read and the write below are replaced by the
            // copy written here.
            GetAddressBook(usr, email, out addressBook, out groups, out favorites);
            ArrayList newBook = new ArrayList();
            foreach (ContactData cd in addressBook)
            {
                if (cd.guid != guid)
                    newBook.Add(cd);
            }
            // ToArray with typeof(ContactData) gives a typed array. An empty ArrayList yields an
            // empty ContactData[] rather than null.
            SetAddressBook(usr, email, (ContactData[])newBook.ToArray(typeof(ContactData)), groups, favorites);
        }

        public static ContactData GetContact(UserData usr, string email, string guid)
        {
            ContactData[] addressBook;
            ContactGroupData[] groups;
            ContactGroupData favorites;

            // Fetches the whole address book on every call. It then returns the first contact
            // whose guid equals the argument exactly, or null if there is none.
            GetAddressBook(usr, email, out addressBook, out groups, out favorites);
            foreach (ContactData cd in addressBook)
            {
                if (guid == cd.guid)
                    return cd;
            }
            return null;
        }

        #endregion

        #region GAL

        public static DataClasses.GALCache GetGAL(UserData usr, string domain)
        {
            try
            {
                // Returns the server's GAL cache object for the domain as is.
                return RemoteMail.GetGAL(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetGAL(usr.sessionStr, domain);
            }
        }

        public static void SetGAL(UserData usr, string domain, DataClasses.GALCache dcgc)
        {
            try
            {
                // Replaces the domain's GAL cache with dcgc in one call.
                RemoteMail.SetGAL(usr.sessionStr, domain, dcgc);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGAL(usr.sessionStr, domain, dcgc);
            }
        }

        #endregion

        #region Domain Address Book

        public static void GetDomainAddressBook(UserData usr, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            try
            {
                // Both out arrays are filled by the server call; on retry they are filled again
                // from the new session.
                RemoteMail.GetDomainAddressBook(usr.sessionStr, domain, out contacts, out groups);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.GetDomainAddressBook(usr.sessionStr, domain, out contacts, out groups);
            }
        }

        public static void SetDomainAddressBook(UserData usr, string domain, ContactData[] addressBook, ContactGroupData[] groups)
        {
            try
            {
                RemoteMail.SetDomainAddressBook(usr.sessionStr, domain, addressBook, groups);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainAddressBook(usr.sessionStr, domain, addressBook,groups);
            }
        }

        public static void DeleteDomainContact(UserData usr, string domain, string guid)
        {
            // Same read-filter-write approach as DeleteContact, applied to the domain book: every
            // contact with an exactly matching guid is dropped, and the groups are written back
            // unchanged.
            ContactData[] addressBook;
            ContactGroupData[] groups;

            GetDomainAddressBook(usr, domain, out addressBook, out groups);
            ArrayList newBook = new ArrayList();
            foreach (ContactData cd in addressBook)
            {
                if (cd.guid != guid)
                    newBook.Add(cd);
            }
            // Only ContactData entries pass through the ArrayList, so the typed conversion does
            // not fail.
            SetDomainAddressBook(usr, domain,(ContactData[])newBook.ToArray(typeof(ContactData)), groups);
        }

        public static ContactData GetDomainContact(UserData usr, string domain, string guid)
        {
            ContactData[] addressBook;
            ContactGroupData[] groups;

            // Loads the domain book and returns the first contact with an exactly matching guid,
            // or null.
            GetDomainAddressBook(usr, domain, out addressBook, out groups);
            foreach (ContactData cd in addressBook)
            {
                if (guid == cd.guid)
                    return cd;
            }
            return null;
        }
        #endregion

        #region Calendars

        /// <summary>
        /// Gets the calendar data.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domainName"></param>
        /// <param name="userName"></param>
        /// <param name="calendarName"></param>
        /// <returns></returns>
        public static CalendarData GetCalendarEvents(UserData usr, string domainName, string userName, string calendarName)
        {
            // Delegates straight to GetCalendarEventsNonCached; no cache lookup happens on this
            // path.
            return GetCalendarEventsNonCached(usr, domainName, userName, calendarName);
        }

        /// <summary>
        /// Gets the calendar data directly from the server
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domainName"></param>
        /// <param name="userName"></param>
        /// <param name="calendarName"></param>
        /// <returns></returns>
        public static CalendarData GetCalendarEventsNonCached(UserData usr, string domainName, string userName,
                                                              string calendarName)
        {
            CalendarData calendarData = null;
            try
            {
                // The calendar is addressed by domain, user name and calendar name rather than by
                // email address.
                calendarData = RemoteMail.GetCalendarEvents(usr.sessionStr, domainName, userName, calendarName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                calendarData = RemoteMail.GetCalendarEvents(usr.sessionStr, domainName, userName, calendarName);
            }
            return calendarData;
        }

        /// <summary>
        /// Sends the calendar data to the server and invalidates the UserCache 
        /// regardless of whether the cache exists.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domainName"></param>
        /// <param name="userName"></param>
        /// <param name="calendarName"></param>
        /// <param name="data"></param>
        public static void UpdateCalendarEvents(UserData usr, string domainName, string userName, string calendarName,
                                                CalendarData data)
        {
            // parsedHT is taken off the object so the Hashtable is not part of the data sent to
            // the server. It is put back at the end so the caller's object keeps it.
            Hashtable parsedHT = data.parsedHT;
            data.parsedHT = null;
            try
            {
                RemoteMail.UpdateCalendarEvents(usr.sessionStr, domainName, userName, calendarName, data);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateCalendarEvents(usr.sessionStr, domainName, userName, calendarName, data);
            }

            // The cache entry is invalidated after a successful write, using usr, which is the
            // re-logged-in object when a retry happened.
            UserCache.InvalidateCalendarCache(usr, domainName, userName, calendarName);
            data.parsedHT = parsedHT;
        }

        public static CalendarLookup GetCalendarLookup()
        {
            CalendarLookup lookup = null;
            try
            {
                // Sends no session and swallows every exception. Any failure returns null, so
                // callers must handle a null lookup.
                lookup = RemoteMail.GetCalendarLookup();
            }
            catch { }
            return lookup;
        }

        public static void UpdateCalendarLookup(CalendarLookup data)
        {
            try
            {
                // Every failure is swallowed, so a caller cannot tell whether the update reached
                // the server.
                RemoteMail.UpdateCalendarLookup(data);
            }
            catch { }
        }
        #endregion

        #region Notes Database
        public static NoteData[] GetNotes(UserData usr, string email)
        {
            // The empty array is replaced by whatever the server returns. A null from the server
            // is therefore returned as null.
            NoteData[] notes = new NoteData[0];
            try
            {
                notes = RemoteMail.GetNotes(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                notes = RemoteMail.GetNotes(usr.sessionStr, email);
            }
            return notes;
        }

        public static NoteData GetNote(UserData usr, string email, string noteGuid)
        {
            // The new NoteData is replaced by the server's result, whichever attempt produced it.
            NoteData note = new NoteData();
            try
            {
                note = RemoteMail.GetNote(usr.sessionStr, email, noteGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                note = RemoteMail.GetNote(usr.sessionStr, email, noteGuid);
            }
            return note;
        }

        public static void AddNote(UserData usr, string email, NoteData note)
        {
            try
            {
                // The note object is sent as given, together with the mailbox address.
                RemoteMail.AddNote(usr.sessionStr, email, note);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddNote(usr.sessionStr, email, note);
            }
        }

        public static void UpdateNote(UserData usr, string email, NoteData note)
        {
            try
            {
                // The whole note object is sent; no merging with the stored note happens here.
                RemoteMail.UpdateNote(usr.sessionStr, email, note);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateNote(usr.sessionStr, email, note);
            }
        }

        public static void RemoveNote(UserData usr, string email, string noteGuid)
        {
            try
            {
                // The note is removed by its guid within the given mailbox.
                RemoteMail.RemoveNote(usr.sessionStr, email, noteGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveNote(usr.sessionStr, email, noteGuid);
            }
        }
        #endregion

        #region Tasks Database

        public static TaskData GetTasks(UserData usr, string domainName, string userName, string taskName)
        {
            TaskData data = null;
            try
            {
                // Task data is addressed by domain, user name and task list name, the same
                // addressing used by the calendar calls.
                data = RemoteMail.GetTasks(usr.sessionStr, domainName, userName, taskName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                data = RemoteMail.GetTasks(usr.sessionStr, domainName, userName, taskName);
            }
            return data;
        }

        public static void UpdateTasks(UserData usr, string domainName, string userName, string taskName, TaskData data)
        {
            try
            {
                // Sends the complete TaskData for that task list in one call.
                RemoteMail.UpdateTasks(usr.sessionStr, domainName, userName, taskName, data);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateTasks(usr.sessionStr, domainName, userName, taskName, data);
            }
        }
        #endregion

        #region RSS Database

        public static RSSData GetRSSFeeds(UserData usr, string domainName, string userName)
        {
            RSSData data = null;
            try
            {
                // RSS data is addressed by domain and user name.
                data = RemoteMail.GetRSSFeeds(usr.sessionStr, domainName, userName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                data = RemoteMail.GetRSSFeeds(usr.sessionStr, domainName, userName);
            }
            return data;
        }

        public static void UpdateRSSFeeds(UserData usr, string domainName, string userName, RSSData data)
        {
            try
            {
                // The whole RSSData object replaces the user's feeds in one call.
                RemoteMail.UpdateRSSFeeds(usr.sessionStr, domainName, userName, data);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateRSSFeeds(usr.sessionStr, domainName, userName, data);
            }
        }

        public static RSSData GetMainRSSFeeds()
        {
            RSSData data = null;
            try
            {
                // Sends no session and swallows every exception, returning null on any failure.
                data = RemoteMail.GetMainRSSFeeds();
            }
            catch { }
            return data;
        }

        public static void UpdateMainRSSFeeds(RSSData data)
        {
            try
            {
                // Failures are swallowed, as in GetMainRSSFeeds.
                RemoteMail.UpdateMainRSSFeeds(data);
            }
            catch { }
        }
        #endregion

        #region Alias
        /// <summary>
        /// Gets the specified alias forwarding entry
        /// </summary>
        /// <param name="domainName">Domain to get the entry for</param>
        /// <param name="forwardName">Name of the alias entry</param>
        /// <returns>An alias forward data object</returns>
        public static AliasData GetAlias(UserData usr, string domainName, string forwardName)
        {
            AliasData forward = null;
            try
            {
                // Returns the server's AliasData for the name, unchanged.
                forward = RemoteMail.GetAlias(usr.sessionStr, domainName, forwardName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                forward = RemoteMail.GetAlias(usr.sessionStr, domainName, forwardName);
            }

            return forward;
        }

        /// <summary>
        /// Gets a list of alias names for the specified domain
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domainName">Domain to get entries for</param>
        /// <returns>An alias forward data array</returns>
        public static string[] ListAliases(UserData usr, string domainName)
        {
            string[] aliases = new string[0];
            try
            {
                // The server returns a list whose ToArray is given typeof(string), because
                // "".GetType() is the string type. Any element that is not a string makes the
                // conversion throw.
                aliases = (string[])RemoteMail.ListAliass(usr.sessionStr, domainName).ToArray("".GetType());
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                aliases = (string[])RemoteMail.ListAliass(usr.sessionStr, domainName).ToArray("".GetType());
            }

            return aliases;
        }
        #endregion

        /// <summary>
        /// Gets the user settings from the specified email account holder
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Email address of the account holder</param>
        /// <returns>User mail settings object</returns>
        public static UserMailSettingsData GetUsersMailSettings(UserData usr, string email)
        {
            UserMailSettingsData settings = null;
            try
            {
                // Fetches the settings first; the sortBy value is then normalized below before
                // returning.
                settings = RemoteMail.GetUsersMailSettings(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetUsersMailSettings(usr.sessionStr, email);
            }

            // Sort keys that contain "date" but not "internal" are rewritten to use
            // "internaldate". So "date" becomes "internaldate" and "Date desc" becomes
            // "internaldate desc" (lowercased), while "internaldate" and "subject" pass through
            // with their original casing. A null sortBy throws here.
            string sortBy = settings.sortBy.ToLower();
            if (sortBy.IndexOf("date") > -1 && sortBy.IndexOf("internal") == -1)
                settings.sortBy = sortBy.Replace("date", "internaldate");
            return settings;
        }

        public static UserSettings GetNewUserDefaultSettings(UserData userData, string domain)
        {
            try
            {
                // Returns straight from the try; the retry's result is returned on a time-out.
                return RemoteMail.GetNewUserDefaultSettings(userData.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.GetNewUserDefaultSettings(userData.sessionStr, domain);
            }

        }


        /// <summary>
        /// Gets the primary domain admin of the specified domain
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domainName">Domain the admin is primary for</param>
        /// <returns>Primary admin</returns>
        public static UserData GetPrimaryDomainAdmin(UserData usr, string domainName)
        {
            UserData adminUser = null;
            try
            {
                // Returns the domain's primary admin as a UserData from the server.
                adminUser = RemoteMail.GetPrimaryDomainAdmin(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                adminUser = RemoteMail.GetPrimaryDomainAdmin(usr.sessionStr, domainName);
            }

            return adminUser;
        }

        /// <summary>
        /// Gets the specified user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Email address of the user</param>
        /// <returns>User object</returns>
        public static UserData GetUser(UserData usr, string email)
        {
            UserData adminUser = null;
            try
            {
                // Returns the server's UserData for email. The five-argument UpdateUser edits this
                // object and sends it back.
                adminUser = RemoteMail.GetUser(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                adminUser = RemoteMail.GetUser(usr.sessionStr, email);
            }

            return adminUser;
        }

        /// <summary>
        /// Sets the security level of the specified user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Email address of the user to change</param>
        /// <param name="flags">Security level to set</param>
        public static void SetSecurityLevel(UserData usr, string email, SecurityFlagsData flags)
        {
            try
            {
                // Sends the complete flags object for the target user.
                RemoteMail.SetSecurityLevel(usr.sessionStr, email, flags);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSecurityLevel(usr.sessionStr, email, flags);
            }
        }

        /// <summary>
        /// Sets the password of the specified user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Email address of the user</param>
        /// <param name="oldPassword">Current password</param>
        /// <param name="newPassword">New password</param>
        public static void SetPassword(UserData usr, string email, string oldPassword, string newPassword)
        {
            try
            {
                // The old and new passwords are passed through unchanged. The retry logs in with
                // usr.password, not with oldPassword.
                RemoteMail.SetPassword(usr.sessionStr, email, oldPassword, newPassword);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetPassword(usr.sessionStr, email, oldPassword, newPassword);
            }
        }

        /// <summary>
        /// Adds a new user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">Domain to add the user to</param>
        /// <param name="newUser">New user data</param>
        public static void AddUser(UserData usr, string domain, UserData newUser)
        {
            try
            {
                // newUser is sent as given; the domain argument chooses where the user is added.
                RemoteMail.AddUser(usr.sessionStr, domain, newUser);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUser(usr.sessionStr, domain, newUser);
            }
        }

        /// <summary>
        /// Sets the specified user's settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Email address of the user settings to update</param>
        /// <param name="settings">Settings to update</param>
        public static void SetUsersMailSettings(UserData usr, string email, UserMailSettingsData settings)
        {
            // Applies the same sortBy rewrite as GetUsersMailSettings before sending. A value read
            // through that method and written back therefore goes through unchanged, since it
            // already contains "internal".
            string sortBy = settings.sortBy.ToLower();
            if (sortBy.IndexOf("date") > -1 && sortBy.IndexOf("internal") == -1)
                settings.sortBy = sortBy.Replace("date", "internaldate");
            try
            {
                RemoteMail.SetUsersMailSettings(usr.sessionStr, email, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersMailSettings(usr.sessionStr, email, settings);
            }
            
            // Refreshes the cached mail settings for this address after the write succeeds.
            UserCache.UpdateUsersMailSettings(usr, email);
        }

        public static CustomVariableData[] GetUserCustomVariables(UserData usr, string emailAddress)
        {
            // Returns straight from the try; on a time-out the retry's result is returned.
            try { return RemoteMail.GetUserCustomVariables(usr.sessionStr, emailAddress); }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetUserCustomVariables(usr.sessionStr, emailAddress);
            }
        }

        public static void SetUserCustomVariable(UserData usr, string emailAddress, string name, string val)
        {
            // Sets a single named variable; the value is sent as given.
            try { RemoteMail.SetUserCustomVariable(usr.sessionStr, emailAddress, name, val); }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserCustomVariable(usr.sessionStr, emailAddress, name, val);
            }
        }

        /// <summary>
        /// Gets the domain settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">Domain to get the settings for</param>
        /// <returns>A domain settings object</returns>
        public static DomainSettingsData GetDomainSettings(UserData usr, string domain)
        {
            DomainSettingsData settingsFile = null;
            try
            {
                // Returns the full settings object. SetCatchAll and the spam-check methods below
                // modify one field of it and write it back.
                settingsFile = RemoteMail.GetDomainSettings(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                settingsFile = RemoteMail.GetDomainSettings(usr.sessionStr, domain);
            }
            return settingsFile;
        }

        public static void UpdateAllDomainSettings(UserData usr, GlobalUpdate[] updateItems)
        {
            // Sends the whole batch of GlobalUpdate items in one call; on a time-out the full
            // batch is sent again.
            try { RemoteMail.UpdateAllDomainSettings(usr.sessionStr, updateItems); }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateAllDomainSettings(usr.sessionStr, updateItems);
            }
        }

        public static CustomVariableData[] GetDomainCustomVariables(UserData usr, string domainName)
        {
            // Returns the domain's custom variables directly from the server.
            try { return RemoteMail.GetDomainCustomVariables(usr.sessionStr, domainName); }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainCustomVariables(usr.sessionStr, domainName);
            }
        }

        public static void SetDomainCustomVariable(UserData usr, string domainName, string name, string val)
        {
            // Sets one named variable for the domain.
            try { RemoteMail.SetDomainCustomVariable(usr.sessionStr, domainName, name, val); }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainCustomVariable(usr.sessionStr, domainName, name, val);
            }
        }

        public static GlobalUpdateStatus GetGlobalUpdateStatus(UserData usr)
        {
            GlobalUpdateStatus status = null;
            try
            {
                // Reports the state of the global update process as the server returns it.
                status = RemoteMail.GetGlobalUpdateStatus(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                status = RemoteMail.GetGlobalUpdateStatus(usr.sessionStr);
            }
            return status;
        }

        public static GlobalUpdateField[] ListGlobalUpdateFields(UserData usr)
        {
            GlobalUpdateField[] updateFields = null;
            try
            {
                // Lists the fields that UpdateAllDomainSettings can change, as the server defines
                // them.
                updateFields = RemoteMail.ListGlobalUpdateFields(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                updateFields = RemoteMail.ListGlobalUpdateFields(usr.sessionStr);
            }

            return updateFields;
        }

        /// <summary>
        /// Sets the domain settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">Domain to set the settings for</param>
        public static void SetDomainSettings(UserData usr, string domain, DomainSettingsData settings)
        {
            try
            {
                // Writes the complete settings object. Callers that change one field must read the
                // full object first, as SetCatchAll does.
                RemoteMail.SetDomainSettings(usr.sessionStr, domain, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainSettings(usr.sessionStr, domain, settings);
            }
        }

        /// <summary>
        /// Deletes the specified user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">Domain the user belongs to</param>
        /// <param name="userName">User name of the user to delete</param>
        public static void DeleteUser(UserData usr, string domain, string userName)
        {
            try
            {
                // The user is named by domain and user name, not by email address.
                RemoteMail.DeleteUser(usr.sessionStr, domain, userName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteUser(usr.sessionStr, domain, userName);
            }
        }

        public static void SetPrimaryDomainAdmin(UserData usr, string domain, string adminUserName)
        {
            try
            {
                // The admin is named by user name within the given domain.
                RemoteMail.SetPrimaryDomainAdmin(usr.sessionStr, domain, adminUserName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetPrimaryDomainAdmin(usr.sessionStr, domain, adminUserName);
            }
        }

        /// <summary>
        /// Gets detailed information for the specified message
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the message</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">UID of the message</param>
        /// <returns>An object containing detailed information for the message</returns>
        public static MessageInfo GetMessageInfo(UserData usr, string email, string folder, uint uid)
        {
            MessageInfo msg = null;
            try
            {
                // The single entry's From and Subject are decoded below, as in the list methods.
                msg = RemoteMail.GetMessageInfo(usr.sessionStr, email, folder, uid);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                msg = RemoteMail.GetMessageInfo(usr.sessionStr, email, folder, uid);
            }

            // A null result from the server would throw here.
            DecodeMessageInfo(msg);
            return msg;
        }

        /// <summary>
        /// Gets a portion of the message list in a folder
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Owner of the folder</param>
        /// <param name="folder">Folder to get the messages from</param>
        /// <param name="startingUID">UID of the 'centered' message</param>
        /// <param name="back">Number of messages to get before the 'centered'</param>
        /// <param name="forward">Number of messages to get after the 'centered'</param>
        /// <param name="sortBy">How to sort the list before getting</param>
        /// <param name="sortAscending">Sort order</param>
        /// <returns>An object representing the folders message list</returns>
        public static CenteredMessageListing GetMessageList(UserData usr, string email, string folder, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending)
        {
            // None is mapped to Date before the call, as in the other listing overloads.
            if (sortBy == MessageSortType.None)
                sortBy = MessageSortType.Date;
            CenteredMessageListing listing = null;
            try
            {
                listing = RemoteMail.GetMessageList(usr.sessionStr, email, folder, startingUID, back, forward, sortBy, sortAscending);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                listing = RemoteMail.GetMessageList(usr.sessionStr, email, folder, startingUID, back, forward, sortBy, sortAscending);
            }

            // The centered window's Messages are decoded entry by entry, like the other listings.
            foreach (MessageInfo msg in listing.Messages)
            {
                DecodeMessageInfo(msg);
            }

            return listing;
        }

        #region System Admin Functions
        /// <summary>
        /// Adds a domain to the system
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">New domain data</param>
        public static void AddDomain(UserData usr, DomainData domain)
        {
            try
            {
                // The DomainData is sent as given.
                RemoteMail.AddDomain(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomain(usr.sessionStr, domain);
            }
        }

        /// <summary>
        /// Deletes the specified domain
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domain">Domain name to delete</param>
        public static void DeleteDomain(UserData usr, string domain, bool deleteFiles)
        {
            try
            {
                // deleteFiles is passed straight through, and the retry repeats the delete with
                // the same flag.
                RemoteMail.DeleteDomain(usr.sessionStr, domain, deleteFiles);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomain(usr.sessionStr, domain, deleteFiles);
            }
        }

        /// <summary>
        /// Sets the global mail settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="settings">New global mail settings</param>
        public static void SetGlobalMailSettings(UserData usr, GlobalMailSettingsData settings)
        {
            // The local Global.SystemDnsName takes the new host name before the remote call, so it
            // changes even if both attempts then fail. Callers such as SetSMTPAuthWhiteList also
            // trigger this update.
            Global.SystemDnsName = settings.ServerSettings.hostName;

            try
            {
                RemoteMail.SetGlobalMailSettings(usr.sessionStr, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGlobalMailSettings(usr.sessionStr, settings);
            }
        }

        /// <summary>
        /// Gets the global mail settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Global mail settings</returns>
        public static GlobalMailSettingsData GetGlobalMailSettings(UserData usr)
        {
            GlobalMailSettingsData settings = null;
            try
            {
                // Returns the full global settings. GetSMTPAuthWhiteList and SetSMTPAuthWhiteList
                // both start from this call.
                settings = RemoteMail.GetGlobalMailSettings(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetGlobalMailSettings(usr.sessionStr);
            }

            return settings;
        }

        /// <summary>
        /// Gets a list of all domains on the system.  This list does not include alias entries.
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Array of domains</returns>
        public static DomainData[] ListDomains(UserData usr)
        {
            DomainData[] domains = null;
            try
            {
                // This overload catches only time-outs, unlike the search overload further up,
                // which catches any exception.
                domains = RemoteMail.ListDomains(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                domains = RemoteMail.ListDomains(usr.sessionStr);
            }

            return domains;
        }
        #endregion

        /// <summary>
        /// Gets the mailbox forward list
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">FROM email address to get forward settings for</param>
        /// <returns>Forward list object</returns>
        public static MailboxForwardList GetMailboxForwardList(UserData usr, string email)
        {
            MailboxForwardList returnVal = null;
            try
            {
                // Calls RemoteMail.GetForwardList; GetForwardList further down makes the same
                // remote call.
                returnVal = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetForwardList(usr.sessionStr, email);
            }

            return returnVal;
        }

        /// <summary>
        /// Sets the forward list
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="emailAddress">FROM email address of the forward settings to update</param>
        /// <param name="forwardList">New forward list</param>
        public static void SetMailboxForwardList(UserData usr, string emailAddress, MailboxForwardList forwardList)
        {
            //Prevents "blank" email address from being created when clearing list
            if (forwardList.ForwardList != null && forwardList.ForwardList.Length > 0 && forwardList.ForwardList[0].Trim().Length == 0)
                forwardList.ForwardList = new string[0];

            try
            {
                // For example, a list holding a single entry "  " is sent as an empty array. Only
                // the first entry is tested.
                RemoteMail.SetForwardList(usr.sessionStr, emailAddress, forwardList);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetForwardList(usr.sessionStr, emailAddress, forwardList);
            }
        }

        public static string[] GetUsersCategories(UserData usr, string email)
        {
            try
            {
                // Returns straight from the try; the categories array is the server's.
                return RemoteMail.GetUsersCategories(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetUsersCategories(usr.sessionStr, email);
            }
        }

        public static void SetUsersCategories(UserData usr, string email, string[] categories)
        {
            try
            {
                // The categories array replaces the stored list in one call.
                RemoteMail.SetUsersCategories(usr.sessionStr, email, categories);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersCategories(usr.sessionStr, email, categories);
            }
        }




        /// <summary>
        /// Updates the information provided by the user.  Currently UserData is all we need to do this.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="emailAddress"></param>
        /// <param name="newUserData"></param>
        public static void UpdateUser(UserData usr, string emailAddress, UserData newUserData)
        {
            try
            {
                // Catches any exception, not just a time-out, so a rejected update is repeated
                // once after re-login.
                RemoteMail.UpdateUser(usr.sessionStr, emailAddress, newUserData);
            }
            catch (Exception)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUser(usr.sessionStr, emailAddress, newUserData);
            }
        }
        /// <summary>
        /// Updates the information provided by the user
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="emailAddress"></param>
        /// <param name="fullName"></param>
        /// <param name="password"></param>
        /// <param name="passwordLocked"></param>
        public static void UpdateUser(UserData usr, string emailAddress, string fullName, string password, bool passwordLocked)
        {
            // Read-modify-write: fetches the user, overwrites fullName, password and
            // passwordLocked, and sends the whole object back. Every other field keeps the
            // server's current value.
            UserData userData = GetUser(usr, emailAddress);
            userData.fullName = fullName;
            userData.password = password;
            userData.passwordLocked = passwordLocked;
            UpdateUser(usr, emailAddress, userData);
        }

        /// <summary>
        /// Gets the whitelist of SMTP relays
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static string[] GetSMTPAuthWhiteList(UserData usr)
        {
            // Reduces each bypass entry to its address, in list order; the entries' other fields
            // are not returned.
            GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(usr);
            return data.SMTPSettings.smtpAuthBypassList.ConvertAll(item => item.address).ToArray();
        }
        /// <summary>
        /// Sets the white list of SMTP Auth bypasses
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="rules"></param>
        public static void SetSMTPAuthWhiteList(UserData usr, string[] rules)
        {
            GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(usr);
            // An address already listed keeps its description.
            data.SMTPSettings.smtpAuthBypassList = new System.Collections.Generic.List<global::ZallaLio.Config.SMTPAuthBypassItem>(Array.ConvertAll(rules,
                rule => data.SMTPSettings.smtpAuthBypassList.Find(item => item.address == rule) ?? new global::ZallaLio.Config.SMTPAuthBypassItem { address = rule }));
            // Writes the entire global settings object back, which also updates
            // Global.SystemDnsName from its host name.
            RemoteWrapper.SetGlobalMailSettings(usr, data);
        }
        /// <summary>
        /// Sets the name of the catchall
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="CatchAllAliasName"></param>
        public static void SetCatchAll(UserData usr, string domain, string CatchAllAliasName)
        {
            // Read-modify-write of the domain settings: only catchAll changes, and every other
            // setting is written back as read.
            DomainSettingsData payload = RemoteWrapper.GetDomainSettings(usr, domain);
            payload.catchAll = CatchAllAliasName;
            SetDomainSettings(usr, domain, payload);
        }

        #region User Content Filter Rules
        public static void AddContentFilterRule_User(UserData usr, string email, ContentFilterRule rule)
        {
            // Appends rule after the existing ones: three rules become four, with the new rule at
            // index 3. A null contentFilterRules array throws before anything is written.
            UserMailSettingsData settings = GetUsersMailSettings(usr, email);
            ContentFilterRule[] newRules = new ContentFilterRule[settings.contentFilterRules.Length + 1];
            settings.contentFilterRules.CopyTo(newRules, 0);
            newRules[newRules.Length - 1] = rule;
            settings.contentFilterRules = newRules;
            SetUsersMailSettings(usr, email, settings);
        }

        public static void SetContentFilterRules_User(UserData usr, string email, ContentFilterRule[] rules)
        {
            // Replaces the whole rule array; the rest of the settings are written back as read.
            UserMailSettingsData settings = GetUsersMailSettings(usr, email);
            settings.contentFilterRules = rules;
            SetUsersMailSettings(usr, email, settings);
        }

        public static ContentFilterRule[] GetContentFilterRules_User(UserData usr, string email)
        {
            // Each call fetches the full mail settings and returns only their rule array.
            return GetUsersMailSettings(usr,email).contentFilterRules;
        }

        public static void SetContentFilterGroups_User(UserData usr, string email, ContentFilterGroup[] groups)
        {
            try
            {
                // Content filter groups have their own remote call, separate from the rule array
                // inside the mail settings.
                RemoteMail.SetUserContentFilters(usr.sessionStr, email, groups);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserContentFilters(usr.sessionStr, email, groups);
            }
        }

        public static ContentFilterGroup[] GetContentFilterGroups_User(UserData usr, string email)
        {
            // The empty array is replaced by the server's result on either attempt.
            ContentFilterGroup[] returnVal = new ContentFilterGroup[0];

            try
            {
                returnVal = RemoteMail.GetUserContentFilters(usr.sessionStr,email);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetUserContentFilters(usr.sessionStr,email);
            }

            return returnVal;
        }
        #endregion

        #region Domain Content Filter Rules
        public static void SetContentFilterGroups_Domain(UserData usr, string domain, ContentFilterGroup[] groups)
        {
            try
            {
                // Writes the domain-level groups in one call.
                RemoteMail.SetDomainContentFilters(usr.sessionStr,domain,groups);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainContentFilters(usr.sessionStr,domain,groups);
            }
        }

        public static ContentFilterGroup[] GetContentFilterGroups_Domain(UserData usr, string domain)
        {
            // The empty array is replaced by the server's result on either attempt.
            ContentFilterGroup[] returnVal = new ContentFilterGroup[0];

            try
            {
                returnVal = RemoteMail.GetDomainContentFilters(usr.sessionStr,domain);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetDomainContentFilters(usr.sessionStr,domain);
            }
            return returnVal;
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Returns an ArrayList of Statistic data objects summarizing the email send/recive
        /// by domain between the two times provide inclusive
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        /// <returns></returns>
        public static ArrayList SystemStatSearchByDomain(UserData usr, DateTime dateStart, DateTime dateEnd)
        {
            ArrayList returnVal = null;
            try
            {
                // The dates are passed unchanged; how the range is applied is decided by the
                // server.
                returnVal = RemoteMail.SystemStatSearchByDomain(usr.sessionStr, dateStart, dateEnd);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.SystemStatSearchByDomain(usr.sessionStr, dateStart, dateEnd);
            }
            return returnVal;
        }
        /// <summary>
        /// Returns the statistic data summarizing the email send/recive
        /// for the given email address between the two times provide inclusive
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        /// <returns></returns>
        public static StatisticData StatSearch(UserData usr, string email, DateTime dateStart, DateTime dateEnd)
        {
            StatisticData returnVal = null;
            try
            {
                // Returns the single statistics object for one address.
                returnVal = RemoteMail.StatSearch(usr.sessionStr, email, dateStart, dateEnd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.StatSearch(usr.sessionStr, email, dateStart, dateEnd);
            }
            return returnVal;
        }
        public static ArrayList DomainStatSearchByUser(UserData usr, string domain, DateTime dateStart, DateTime dateEnd)
        {
            ArrayList returnVal = null;
            try
            {
                // Returns an ArrayList of per-user statistics for the domain.
                returnVal = RemoteMail.DomainStatSearchByUser(usr.sessionStr, domain, dateStart, dateEnd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.DomainStatSearchByUser(usr.sessionStr, domain, dateStart, dateEnd);
            }
            return returnVal;
        }

        public static void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts)
        {
            try
            {
                // This remote call takes the whole UserData rather than its session string; the
                // retry passes the re-logged-in object.
                RemoteMail.SetUserHasAlerts(usr, domain, name, hasAlerts);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserHasAlerts(usr, domain, name, hasAlerts);
            }
        }
        /// <summary>
        /// Returns an ArrayList of Statistic data objects summarizing the email send/recive
        /// by alias between the two times provide inclusive for a given domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        /// <returns></returns>
        public static ArrayList DomainStatSearchByAlias(UserData usr, string domain, DateTime dateStart, DateTime dateEnd)
        {
            ArrayList returnVal = null;
            try
            {
                // Per-alias statistics for one domain, returned as the server builds them.
                returnVal = RemoteMail.DomainStatSearchByAlias(usr.sessionStr, domain, dateStart, dateEnd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.DomainStatSearchByAlias(usr.sessionStr, domain, dateStart, dateEnd);
            }
            return returnVal;
        }
        /// <summary>
        /// Returns an ArrayList of Statistic data objects summarizing the email send/recive
        /// by domain between the two times provide inclusive
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="dateStart"></param>
        /// <param name="dateEnd"></param>
        public static ArrayList DomainStatSearchByOther(UserData usr, string domain, DateTime dateStart, DateTime dateEnd)
        {
            ArrayList returnVal = null;
            try
            {
                // Returns the ArrayList from the server unchanged.
                returnVal = RemoteMail.DomainStatSearchByOther(usr.sessionStr, domain, dateStart, dateEnd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.DomainStatSearchByOther(usr.sessionStr, domain, dateStart, dateEnd);
            }
            return returnVal;
        }
        
        public static StatisticData DomainStatSearch(UserData usr, string domain, DateTime dateStart, DateTime dateEnd)
        {
            StatisticData returnVal = null;
            try
            {
                // Totals for the whole domain as one statistics object.
                returnVal = RemoteMail.DomainStatSearch(usr.sessionStr, domain, dateStart, dateEnd);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.DomainStatSearch(usr.sessionStr, domain, dateStart, dateEnd);
            }
            return returnVal;
        }
        #endregion

        #region Miscellaneous
        public static bool SetSysAdminLogin(string NewUserName, string NewPassword)
        {
            // Treats the stored credential as the current login. Its name and password strings
            // become bytes through Login.StringToBytes and are sent without encoding; only the new
            // name and password are encoded with the key.
            Credential cred = RemoteMail.GetCredentials();
            // The key is rebuilt the same way Login builds a session key: Base64-decode
            // encryptStr, map the bytes to chars, and seed Random with the resulting string's hash
            // code.
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            CryptographyHelper hlp = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            hlp.SetKey(ref r);
            // cred.encryptStr is sent back with the change request, and the server's boolean
            // result is returned. No session or retry is involved.
            return RemoteMail.ChangeCredentials(cred.encryptStr, RenbeRix.Login.StringToBytes(cred.name), RenbeRix.Login.StringToBytes(cred.password),
                hlp.Encode(RenbeRix.Login.StringToBytes(NewUserName)), hlp.Encode(RenbeRix.Login.StringToBytes(NewPassword)));
        }

        public static void GetSysAdminLogin(out string username, out string password)
        {
            // Reads the stored credential with no session and no retry.
            Credential cred = RemoteMail.GetCredentials();
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            // The helper is keyed the same way as in SetSysAdminLogin, so Decode applies the key
            // setup that was used for the stored values.
            CryptographyHelper hlp = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            hlp.SetKey(ref r);
            // The stored strings become bytes, are decoded, and are turned back into strings by
            // Login.BytesToString for the out parameters.
            username = RenbeRix.Login.BytesToString(hlp.Decode(RenbeRix.Login.StringToBytes(cred.name)));
            password = RenbeRix.Login.BytesToString(hlp.Decode(RenbeRix.Login.StringToBytes(cred.password)));
        }

        /// <summary>
        /// Changes the syadmin login
        /// </summary>
        /// <param name="CurrentUserName"></param>
        /// <param name="CurrentPassword"></param>
        /// <param name="NewUserName"></param>
        /// <param name="NewPassword"></param>
        /// <returns></returns>
        public static bool SetSysAdminLogin(string CurrentUserName, string CurrentPassword, string NewUserName, string NewPassword)
        {
            // Pull down the existing Credential (Key).
            Credential cred = RemoteMail.GetCredentials();
            // Recreate the seed to create Equivalent CryptHelper.
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            // Unlike the two-argument overload, the current name and password come from the caller
            // and are encoded too, so the server receives all four credentials in encoded form.
            CryptographyHelper hlp = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            hlp.SetKey(ref r);
            // The crypt helper is now initialized with the exact same key. Can do encryption.
            return RemoteMail.ChangeCredentials(cred.encryptStr, hlp.Encode(RenbeRix.Login.StringToBytes(CurrentUserName)),
                hlp.Encode(RenbeRix.Login.StringToBytes(CurrentPassword)), hlp.Encode(RenbeRix.Login.StringToBytes(NewUserName)),
                hlp.Encode(RenbeRix.Login.StringToBytes(NewPassword)));
        }
        #endregion

        #region Spam Settings

        #region Spam Blocklist managemen
        /// <summary>
        /// Implement a function so that we can easily set the Ip4R list for a new User.
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static SpamIp4rLookupData[] GetSpamIp4rList(UserData usr)
        {
            // Each call is a full remote fetch of the global spam settings, and only the
            // ip4rLookups array is kept.
            return GetGlobalSpamSettings(usr).ip4rLookups;
        }

        /// <summary>
        /// Sets the global spam settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="spamSettings">Spam settings to set</param>
        public static void SetGlobalSpamSettings(UserData usr, SpamSettingsData spamSettings)
        {
            try
            {
                // Writes the complete spam settings object; the lookup helpers below read it first
                // and change one array.
                RemoteMail.SetGlobalSpamSettings(usr.sessionStr, spamSettings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGlobalSpamSettings(usr.sessionStr, spamSettings);
            }
        }

        /// <summary>
        /// Gets the global spam settings
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Spam settings</returns>
        public static SpamSettingsData GetGlobalSpamSettings(UserData usr)
        {
            SpamSettingsData returnVal = null;
            try
            {
                // Returns the whole settings object that the ip4r helpers work on.
                returnVal = RemoteMail.GetGlobalSpamSettings(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetGlobalSpamSettings(usr.sessionStr);
            }

            return returnVal;
        }



        /// <summary>
        /// Adds the spam ip4r lookup or replaces it if it already exists
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="newLookup"></param>
        public static void AddSpamIp4rLookup(UserData usr, SpamIp4rLookupData newLookup)
        {
            // Names are compared ignoring case. The first matching lookup is replaced in place by
            // newLookup; otherwise newLookup is appended. With lookups "A" and "b", adding "B"
            // replaces "b", and adding "c" gives "A", "b", "c".
            SpamSettingsData settings = GetGlobalSpamSettings(usr);
            SpamIp4rLookupData[] lookupDataArr = settings.ip4rLookups;
            string newLookupNameLower = newLookup.name.ToLower();
            bool nameExists = false;


            for (int i = 0; i < lookupDataArr.Length; i++)
            {
                if (lookupDataArr[i].name.ToLower() == newLookupNameLower)
                {
                    nameExists = true;
                    lookupDataArr[i] = newLookup;
                    break;
                }
            }

            // Both branches write the complete spam settings back; only the ip4rLookups array
            // differs.
            if (nameExists)
            {
                settings.ip4rLookups = lookupDataArr;
                SetGlobalSpamSettings(usr, settings);
            }
            else
            {
                // Arrays have a fixed size, so appending copies into an array one slot longer and
                // puts newLookup in the last slot.
                SpamIp4rLookupData[] newLookupDataArr = new SpamIp4rLookupData[lookupDataArr.Length + 1];
                lookupDataArr.CopyTo(newLookupDataArr, 0);
                newLookupDataArr[lookupDataArr.Length] = newLookup;
                settings.ip4rLookups = newLookupDataArr;
                SetGlobalSpamSettings(usr, settings);
            }
        }

        /// <summary>
        /// Removes the lookup with the specified name
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="name"></param>
        public static void RemoveSpamIp4rLookup(UserData usr, string name)
        {
            // Drops every lookup whose name matches ignoring case, not just the first. A name that
            // matches none still rewrites the settings unchanged.
            SpamSettingsData settings = GetGlobalSpamSettings(usr);
            SpamIp4rLookupData[] lookupDataArr = settings.ip4rLookups;
            name = name.ToLower();
            ArrayList newLookupDataArr = new ArrayList();

            foreach (SpamIp4rLookupData data in lookupDataArr)
            {
                if (data.name.ToLower() != name)
                    newLookupDataArr.Add(data);
            }
            // An empty result needs its own branch, because the typed ToArray below takes its
            // element type from the first remaining entry.
            if (newLookupDataArr.Count == 0)
                settings.ip4rLookups = new SpamIp4rLookupData[0];
            else
                settings.ip4rLookups = (SpamIp4rLookupData[])newLookupDataArr.ToArray(newLookupDataArr[0].GetType());

            SetGlobalSpamSettings(usr, settings);
        }

        /// <summary>
        /// Gets the data object that represents the specified ip4r lookup
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="name"></param>
        /// <returns>null if not found</returns>
        public static SpamIp4rLookupData GetSpamIp4rLookup(UserData usr, string name)
        {
            SpamIp4rLookupData returnVal = null;
            SpamSettingsData settings = GetGlobalSpamSettings(usr);
            // A null ip4rLookups array would throw in the loop below.
            SpamIp4rLookupData[] lookupDataArr = settings.ip4rLookups;

            foreach (SpamIp4rLookupData data in lookupDataArr)
            {
                //0 means equal
                if (String.Compare(data.name, name, true) == 0)
                {
                    returnVal = data;
                    break;
                }
            }

            // Returns the first lookup whose name matches ignoring case, or null when none does.
            return returnVal;
        }
        #endregion

        /// <summary>
        /// Adds or sets the weight of the spam check for the specified domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="newCheck"></param>
        public static void AddOrSetDomainSpamCheck(UserData usr, string domain, SpamCheckData newCheck)
        {
            // Every existing check whose name matches ignoring case gets newCheck's weight; the
            // loop has no break, so duplicates all change. The objects are changed in place inside
            // settings.spamChecks, so the write below carries the new weight without rebuilding
            // the array.
            DomainSettingsData settings = GetDomainSettings(usr, domain);
            SpamCheckData[] oldChecks = settings.spamChecks;
            bool nameExists = false;
            string checkNameLower = newCheck.Name.ToLower();

            foreach (SpamCheckData data in oldChecks)
            {
                if (data.Name.ToLower() == checkNameLower)
                {
                    nameExists = true;
                    data.Weight = newCheck.Weight;//set the weight
                }
            }

            // Only a name with no match grows the array by one, with newCheck placed in the last
            // slot.
            if (!nameExists)
            {
                SpamCheckData[] newChecks = new SpamCheckData[oldChecks.Length + 1];
                oldChecks.CopyTo(newChecks, 0);
                newChecks[oldChecks.Length] = newCheck;
                settings.spamChecks = newChecks;
            }

            // The whole domain settings object is written back, whether a weight changed or a
            // check was added.
            SetDomainSettings(usr, domain, settings);
        }

        /// <summary>
        /// Removes the spam check from the specified domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="checkName"></param>
        public static void RemoveDomainSpamCheck(UserData usr, string domain, string checkName)
        {
            // Drops every check whose name matches ignoring case, then writes the full domain
            // settings back.
            DomainSettingsData settings = GetDomainSettings(usr, domain);
            SpamCheckData[] oldChecks = settings.spamChecks;
            checkName = checkName.ToLower();
            ArrayList newChecks = new ArrayList();

            foreach (SpamCheckData data in oldChecks)
            {
                if (data.Name.ToLower() != checkName)
                    newChecks.Add(data);
            }
            // Same typed-ToArray guard as RemoveSpamIp4rLookup: with no checks left, an empty
            // SpamCheckData[] is stored.
            if (newChecks.Count == 0)
                settings.spamChecks = new SpamCheckData[0];
            else
                settings.spamChecks = (SpamCheckData[])newChecks.ToArray(newChecks[0].GetType());
            SetDomainSettings(usr, domain, settings);
        }
        #endregion

        #region Aliases
        /// <summary>
        /// Gets the domain aliases for the specified domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domainName"></param>
        /// <returns></returns>
        public static DomainAliasData[] GetDomainAliases(UserData usr, string domainName)
        {
            DomainAliasData[] aliases = null;
            try
            {
                // Lists the aliases of one domain. The parameterless overload below lists the
                // aliases of every domain.
                aliases = RemoteMail.GetDomainAliases(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                aliases = RemoteMail.GetDomainAliases(usr.sessionStr, domainName);
            }
            return aliases;
        }

        /// <summary>
        /// Gets all the domain aliases
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static DomainAliasData[] GetDomainAliases(UserData usr)
        {
            DomainAliasData[] aliases = null;
            try
            {
                // Sends only the session, so the server returns aliases across all domains.
                aliases = RemoteMail.GetDomainAliases(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                aliases = RemoteMail.GetDomainAliases(usr.sessionStr);
            }
            return aliases;
        }

        /// <summary>
        /// Returns the specified alias or null if the alias does not 
        /// belong to the domain/does not exist.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domainName"></param>
        /// <param name="aliasName"></param>
        /// <returns></returns>
        public static DomainAliasData GetDomainAlias(UserData usr, string domainName, string aliasName)
        {
            DomainAliasData returnVal = null;
            // Scans every alias of the domain ignoring case and keeps the last match, since the
            // loop does not stop early. Returns null when none matches.
            DomainAliasData[] aliases = GetDomainAliases(usr, domainName);
            string aliasNameLower = aliasName.ToLower();

            foreach (DomainAliasData alias in aliases)
            {
                if (alias.Name.ToLower() == aliasNameLower)
                {
                    returnVal = alias;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Adds a new domain alias
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="aliasName"></param>
        /// <param name="domainName"></param>
        /// <param name="checkMx"></param>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName, bool checkMx)
        {
            try
            {
                // checkMx is passed through unchanged on both attempts.
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, checkMx);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, checkMx);
            }
        }

        /// <summary>
        /// Adds a new domain alias (check lists default is TRUE)
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="aliasName"></param>
        /// <param name="domainName"></param>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName)
        {
            try
            {
                // Same call as the overload above, with checkMx fixed to true.
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, true);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, true);
            }
        }

        /// <summary>
        /// Deletes a domain alias
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="aliasName"></param>
        public static void DeleteDomainAlias(UserData usr, string aliasName)
        {
            try
            {
                // The alias is removed by name alone; no domain is sent.
                RemoteMail.DeleteDomainAlias(usr.sessionStr, aliasName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomainAlias(usr.sessionStr, aliasName);
            }
        }
        #endregion

        #region Smarterhost
        /// <summary>
        /// Gets the list of servers used for smarterhosting
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Server list</returns>
        public static string[] GetSmarterhostServers(UserData usr)
        {
            try
            {
                // Only BackupMX entries are reported, through SmarthostAddresses.
                return SmarthostAddresses(RemoteMail.GetSmarthostServers(usr.sessionStr));
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return SmarthostAddresses(RemoteMail.GetSmarthostServers(usr.sessionStr));
            }
        }

        /// <summary>
        /// The addresses of the smart hosts (the backup MX entries; domain forwards are not servers).
        /// </summary>
        private static string[] SmarthostAddresses(System.Collections.Generic.List<global::ZallaLio.Config.Smarthost.SmartHost> hosts)
        {
            // Keeps list order: hosts [BackupMX "a", other "x", BackupMX "b"] give ["a", "b"].
            return hosts.FindAll(h => h.Type == global::ZallaLio.Config.Smarthost.SmartHostType.BackupMX).ConvertAll(h => h.Address).ToArray();
        }

        /// <summary>
        /// The host list with its backup MX entries replaced by the given addresses; an address
        /// already listed keeps its entry and settings, the other entries stay.
        /// </summary>
        private static System.Collections.Generic.List<global::ZallaLio.Config.Smarthost.SmartHost> WithSmarthostAddresses(
            System.Collections.Generic.List<global::ZallaLio.Config.Smarthost.SmartHost> hosts, string[] servers)
        {
            // Non-BackupMX entries come first, in their original order, followed by one entry per
            // requested server in the order given. Example: current [x (other), A (BackupMX)] with
            // servers ["a", "c"] gives [x, the existing A entry, a new entry "c"], because "a"
            // matches "A" ignoring case.
            System.Collections.Generic.List<global::ZallaLio.Config.Smarthost.SmartHost> result =
                hosts.FindAll(h => h.Type != global::ZallaLio.Config.Smarthost.SmartHostType.BackupMX);
            foreach (string server in servers)
            {
                global::ZallaLio.Config.Smarthost.SmartHost host = hosts.Find(h => h.Type == global::ZallaLio.Config.Smarthost.SmartHostType.BackupMX
                    && string.Equals(h.Address, server, StringComparison.OrdinalIgnoreCase));
                if (host == null)
                {
                    // A server not already listed gets a new SmartHost with only Address set; its
                    // other fields keep the constructor's values.
                    host = new global::ZallaLio.Config.Smarthost.SmartHost();
                    host.Address = server;
                }
                result.Add(host);
            }
            return result;
        }

        /// <summary>
        /// Sets the list of smarterhost servers
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="servers">Server list</param>
        public static void SetSmarthostServers(UserData usr, string[] servers)
        {
            try
            {
                // Reads the current host list and writes the merged list back in one expression,
                // so both use the same session. On a time-out, the read and the write are both
                // redone with the new session.
                RemoteMail.SetSmarthostServers(usr.sessionStr, WithSmarthostAddresses(RemoteMail.GetSmarthostServers(usr.sessionStr), servers));
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSmarthostServers(usr.sessionStr, WithSmarthostAddresses(RemoteMail.GetSmarthostServers(usr.sessionStr), servers));
            }
        }
        #endregion

        #region Auto Forwarding
        /// <summary>
        /// Gets the global and optionnally domain specific configuration for Domain Auto Forwarding.
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="includeDomains">True to retrieve the specific settings for domains</param>
        /// <returns>An overview of which domains are currently blocked from using the feature</returns>
        public static DomainForwardingData GetDomainForwarding(UserData usr, bool includeDomains)
        {
            try
            {
                // includeDomains is passed through and decides whether per-domain settings come
                // back.
                return RemoteMail.GetDomainForwarding(usr.sessionStr, includeDomains);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainForwarding(usr.sessionStr, includeDomains);
            }
        }

        /// <summary>
        /// Sets the global and domain specific domain auto forwarding configuration
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="domainForwarding">Overview of the domain auto forwarding settings</param>
        public static void SetDomainForwarding(UserData usr, DomainForwardingData domainForwarding)
        {
            try
            {
                // Writes the complete forwarding configuration object.
                RemoteMail.SetDomainForwarding(usr.sessionStr, domainForwarding);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainForwarding(usr.sessionStr, domainForwarding);
            }
        }

        /// <summary>
        /// Gets a specific forward block
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="blockID">Id of the block to retrieve</param>
        /// <returns>The data of the block</returns>
        public static DomainForwardingBlockData GetDomainForwardingBlock(UserData usr, int blockID)
        {
            try
            {
                // Fetches one block by its numeric ID.
                return RemoteMail.GetDomainForwardingBlock(usr.sessionStr, blockID);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainForwardingBlock(usr.sessionStr, blockID);
            }
        }

        /// <summary>
        /// Sets an existing forward block
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="blockID">Block ID</param>
        /// <param name="targetAddress">The address to forward to</param>
        /// <param name="domains">Domains in the specified forward block</param>
        public static void SetDomainForwardingBlock(UserData usr, int blockID, string targetAddress, string[] domains)
        {
            try
            {
                // Replaces the target address and the domain list of an existing block.
                RemoteMail.SetDomainForwardingBlock(usr.sessionStr, blockID, targetAddress, domains);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainForwardingBlock(usr.sessionStr, blockID, targetAddress, domains);
            }
        }

        /// <summary>
        /// Deletes a domain forwarding block
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="blockID">Block ID to delete</param>
        public static void DeleteDomainForwardingBlock(UserData usr, int blockID)
        {
            try
            {
                // Deletes the block by ID; the same ID is resent on retry.
                RemoteMail.DeleteDomainForwardingBlock(usr.sessionStr, blockID);
            }
            catch(SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomainForwardingBlock(usr.sessionStr, blockID);
            }
        }

        /// <summary>
        /// Adds a new forward block
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="targetAddress">The address to forward to</param>
        /// <param name="domains">Domains to forward</param>
        public static void AddDomainForwardingBlock(UserData usr, string targetAddress, string[] domains)
        {
            try
            {
                // The server assigns the new block's ID; none is passed in here.
                RemoteMail.AddDomainForwardingBlock(usr.sessionStr, targetAddress, domains);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainForwardingBlock(usr.sessionStr, targetAddress, domains);
            }
        }
        #endregion

        /// <summary>
        /// Checks to see if Declude is installed in the mail server
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>True if declude is installed</returns>
        public static bool IsDecludeInstalled(UserData usr)
        {
            bool returnVal = false;
            try
            {
                // This wrapper uses RemoteServers instead of RemoteMail, with the same retry on
                // time-out.
                returnVal = RemoteServers.IsDecludeInstalled(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteServers.IsDecludeInstalled(usr.sessionStr);
            }
            return returnVal;
        }

        /// <summary>
        /// Get's the system's mail server stats
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>An array of server statistic objects</returns>
        public static ServerStatInfoGroup GetStats(UserData usr)
        {
            ServerStatInfoGroup returnVal = null;
            try
            {
                // Returns the grouped server statistics from RemoteServers.
                returnVal = RemoteServers.GetStats(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteServers.GetStats(usr.sessionStr);
            }
            return returnVal;
        }

        /// <summary>
        /// Gets the list of all available spam checks (that are installed on the system)
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>An array of spam check data objects</returns>
        public static SpamCheckData[] GetAvailableSpamChecks(UserData usr)
        {
            SpamCheckData[] returnVal = null;
            try
            {
                // Lists the checks the server offers, which AddOrSetDomainSpamCheck can then add
                // to a domain.
                returnVal = RemoteMail.GetAvailableSpamChecks(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetAvailableSpamChecks(usr.sessionStr);
            }
            return returnVal;
        }

        /// <summary>
        /// Gets a list of all spool messages
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="count">Number of messages to return</param>
        /// <returns>A spool list containing spool messages</returns>
        public static SpoolListData GetSpoolMessages(UserData usr, int count)
        {
            SpoolListData values = null;
            try
            {
                // count is passed to the server unchanged and limits the number of spool messages
                // requested.
                values = RemoteSpool.GetSpoolMessages(usr.sessionStr, count);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                values = RemoteSpool.GetSpoolMessages(usr.sessionStr, count);
            }
            return values;
        }

        /// <summary>
        /// Resets retries of ALL spooled messages
        /// </summary>
        /// <param name="usr">User making the request</param>
        public static void ResetAllSpoolMessages(UserData usr)
        {
            try
            {
                // Acts on every spooled message in one call.
                RemoteSpool.ResetAllMessages(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteSpool.ResetAllMessages(usr.sessionStr);
            }
        }

        /// <summary>
        /// Removes a message from the email spool
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="fileName">ID of the message</param>
        /// <param name="spoolName">spoo to delete from</param>
        public static void RemoveSpoolMessage(UserData usr, string fileName, string spoolName)
        {
            try
            {
                // A spool message is identified by its file name together with the spool it sits
                // in.
                RemoteSpool.RemoveMessage(usr.sessionStr, fileName, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteSpool.RemoveMessage(usr.sessionStr, fileName, spoolName);
            }
        }

        /// <summary>
        /// Removes all spooled messages
        /// </summary>
        /// <param name="usr">User making the request</param>
        public static void RemoveAllSpoolMessages(UserData usr)
        {
            try
            {
                // Removes every spooled message in one call.
                RemoteSpool.RemoveAllMessages(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteSpool.RemoveAllMessages(usr.sessionStr);
            }
        }

        /// <summary>
        /// Pushes the specified spool message for immediate delivery
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="fileName">Message ID</param>
        public static void PushSpoolMessageDelivery(UserData usr, string fileName, string spoolName)
        {
            try
            {
                // Same file-name and spool-name addressing as RemoveSpoolMessage.
                RemoteSpool.PushMessageDelivery(usr.sessionStr, fileName, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteSpool.PushMessageDelivery(usr.sessionStr, fileName, spoolName);
            }
        }


        public static void UpdateDomain(UserData usr, string currentDomainName, DomainData data)
        {
            try
            {
                // The domain is addressed by its current name; data carries the new values.
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, data);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, data);
            }
        }


        public static void UpdateDomain(UserData usr, string currentDomainName, UserSettings newUserDefaults)
        {
            try
            {
                // Same remote method name as the overload above; the UserSettings argument type
                // selects the server overload that takes new-user defaults.
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, newUserDefaults);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, newUserDefaults);
            }
        }

        public static string GetDefaultDomainPath(UserData usr, string domainName)
        {
            // The empty string is replaced by the server's path on either attempt.
            string path = string.Empty;

            try
            {
                path = RemoteMail.GetDefaultDomainPath(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                path = RemoteMail.GetDefaultDomainPath(usr.sessionStr, domainName);
            }

            return path;
        }

        public static void ReloadDomain(UserData usr, string domainName)
        {
            try
            {
                // Asks the server to reload the named domain; no data is sent.
                RemoteMail.ReloadDomain(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.ReloadDomain(usr.sessionStr, domainName);
            }
        }

        /// <summary>
        /// Gets the email forward list of the currently logged in user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Who to get the forward address(es) for</param>
        /// <returns>The list of email addresses that mail is forwarded to</returns>
        public static MailboxForwardList GetForwardList(UserData usr, string email)
        {
            MailboxForwardList returnList = null;
            try
            {
                // Makes the same remote call as GetMailboxForwardList.
                returnList = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnList = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            return returnList;
        }

        /// <summary>
        /// Sets the autoresponse settings for the current user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Settings owner</param>
        /// <param name="responseData">Auto response settings</param>
        public static void SetUsersAutoResponseSettings(UserData usr, string email, UserAutoResponseData responseData)
        {
            // The restriction is converted between the two enum types through its int value, so
            // both enums must keep matching numeric values. The other fields are copied one-to-one
            // into the AutoResponder constructor.
            global::ZallaLio.Config.UserSettings.AutoResponder autoResponder = new global::ZallaLio.Config.UserSettings.AutoResponder(responseData.Enabled, responseData.Subject,
                responseData.Body, responseData.IsHTML, (global::ZallaLio.Config.UserSettings.AutoResponseRestrictionOptions)(int)responseData.Restriction);
            try
            {
                RemoteMail.SetUsersAutoResponseSettings(usr.sessionStr, email, autoResponder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersAutoResponseSettings(usr.sessionStr, email, autoResponder);
            }
        }

        /// <summary>
        /// Gets the autoresponse settings for the current user
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="email">Settings owner</param>
        /// <returns>Auto response settings</returns>
        public static UserAutoResponseData GetUsersAutoResponseSettings(UserData usr, string email)
        {
            UserAutoResponseData result = null;
            global::ZallaLio.Config.UserSettings.AutoResponder autoResponder;
            try
            {
                autoResponder = RemoteMail.GetUsersAutoResponseSettings(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                autoResponder = RemoteMail.GetUsersAutoResponseSettings(usr.sessionStr, email);
            }
            // Converts back the same way: the restriction goes through int, so a value missing
            // from AutoResponseRestrictionType becomes an unnamed enum value rather than an error.
            result = new UserAutoResponseData(autoResponder.Enabled, autoResponder.Subject, autoResponder.Body, autoResponder.IsHTML,
                (AutoResponseRestrictionType)(int)autoResponder.Restriction);
            return result;
        }

        /// <summary>
        /// Gets detail information about a folder
        /// </summary>
        /// <param name="usr">USer making the request</param>
        /// <param name="ownerEmail">Email address of the folder owner</param>
        /// <param name="folder">Folder to get detail information for</param>
        /// <returns>A folder info object with detailed information</returns>
        public static FolderInfo GetFolderInfo(UserData usr, string ownerEmail, string folder)
        {
            FolderInfo fldInf = null;
            try
            {
                // Returns the server's FolderInfo unchanged.
                fldInf = RemoteMail.GetFolderInfo(usr.sessionStr, ownerEmail, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                fldInf = RemoteMail.GetFolderInfo(usr.sessionStr, ownerEmail, folder);
            }
            return fldInf;
        }

        /// <summary>
        /// Gets a folder
        /// </summary>
        /// <param name="usr">USer making the request</param>
        /// <param name="ownerEmail">Email address of the folder owner</param>
        /// <param name="folder">Folder to get</param>
        /// <returns>The requested folder</returns>
        public static Folder GetFolder(UserData usr, string ownerEmail, string folder)
        {
            Folder f = null;
            try
            {
                // A first-call failure that is not a time-out propagates. Once a re-login has
                // happened, however, any failure of the second call yields Folder.Empty instead of
                // an exception.
                f = RemoteMail.GetFolder(usr.sessionStr, ownerEmail, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                try
                {
                    f = RemoteMail.GetFolder(usr.sessionStr, ownerEmail, folder);
                }
                catch
                {
                    f = Folder.Empty;
                }
            }
            return f;
        }

        /// <summary>
        /// Gets the list of items that cannot get into the mail server (global)
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Key-phrase blocked items</returns>
        public static SmtpKillItem[] GetSmtpKillItems(UserData usr)
        {
            SmtpKillItem[] items = null;
            try
            {
                // Returns the global kill list as the server holds it.
                items = RemoteMail.GetSmtpKillItems(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                items = RemoteMail.GetSmtpKillItems(usr.sessionStr);
            }
            return items;
        }

        /// <summary>
        /// Sets the list of items that will not be allowed into the mail server (global)
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="items">Kill list items</param>
        public static void SetSmtpKillItems(UserData usr, SmtpKillItem[] items)
        {
            try
            {
                // Replaces the whole kill list with items.
                RemoteMail.SetSmtpKillItems(usr.sessionStr, items);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSmtpKillItems(usr.sessionStr, items);
            }
        }

        /// <summary>
        /// Gets the forward black list
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Forward blacklist items</returns>
        public static string[] GetForwardBlackList(UserData usr)
        {
            string[] items = null;
            try
            {
                // Returns the global forward blacklist as an array of strings.
                items = RemoteMail.GetForwardBlackList(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                items = RemoteMail.GetForwardBlackList(usr.sessionStr);
            }
            return items;
        }

        /// <summary>
        /// Sets the forward black list
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="items">Forward blacklist items</param>
        public static void SetForwardBlackList(UserData usr, string[] items)
        {
            try
            {
                // Replaces the whole blacklist in one call.
                RemoteMail.SetForwardBlackList(usr.sessionStr, items);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetForwardBlackList(usr.sessionStr, items);
            }
        }

        /// <summary>
        /// Gets the list of ips (individually) currently being denied access to the mail servers
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>An array of blocked ips</returns>
        public static IpBlockInfo[] GetCurrentlyBlockedIPs(UserData usr, ServerType serverType)
        {
            IpBlockInfo[] returnVal = null;
            try
            {
                // serverType selects which server's blocked IPs are listed.
                returnVal = RemoteMail.GetCurrentlyBlockedIPs(usr.sessionStr, serverType);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetCurrentlyBlockedIPs(usr.sessionStr, serverType);
            }
            return returnVal;
        }

        /// <summary>
        /// Gets the list of sender (individually) currently being denied access to the mail servers
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>An array of blocked senders</returns>
        public static SenderBlockInfo[] GetCurrentlyBlockedSenders(UserData usr)
        {
            SenderBlockInfo[] returnVal = null;
            try
            {
                // Lists blocked senders; unlike the IP list, it takes no server type.
                returnVal = RemoteMail.GetCurrentlyBlockedSenders(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetCurrentlyBlockedSenders(usr.sessionStr);
            }
            return returnVal;
        }

        /// <summary>
        /// Gets information about the current connections to the mail servers
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <returns>Current connections to the mail server</returns>
        public static ServerConnection[] GetConnections(UserData usr, ServerType serverType)
        {
            ServerConnection[] returnVal = null;
            try
            {
                // Calls RemoteServers.GetConnectionInfoByIP with the server type and returns its
                // array.
                returnVal = RemoteServers.GetConnectionInfoByIP(usr.sessionStr, serverType);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteServers.GetConnectionInfoByIP(usr.sessionStr, serverType);
            }
            return returnVal;
        }

        /// <summary>
        /// Clears a currently blocked IP from the server
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="ip">IP to unblock</param>
        public static void UnblockIP(UserData usr, string ip, ServerType serverType)
        {
            try
            {
                // The IP string is sent as given, together with the server type it is blocked on.
                RemoteMail.UnblockIP(usr.sessionStr, ip, serverType);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UnblockIP(usr.sessionStr, ip, serverType);
            }
        }


        /// <summary>
        /// Clears a currently blocked Sender from the server
        /// </summary>
        /// <param name="usr">User making the request</param>
        /// <param name="sender">Sender to unblock</param>
        public static void UnblockSender(UserData usr, string sender)
        {
            try
            {
                // The sender is passed as given; matching is done by the server.
                RemoteMail.UnblockSender(usr.sessionStr, sender);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UnblockSender(usr.sessionStr, sender);
            }
        }

        public static MessageArchiveRule[] GetDomainArchiveRules(UserData usr)
        {
            // The empty array is replaced by the server's result on either attempt.
            MessageArchiveRule[] returnVal = new MessageArchiveRule[0];
            try
            {
                returnVal = RemoteMail.GetDomainArchiveRules(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetDomainArchiveRules(usr.sessionStr);
            }
            return returnVal;
        }

        public static void SetDomainArchiveRules(UserData usr, MessageArchiveRule[] archiveRules)
        {
            try
            {
                // Replaces the archive rules with the given array.
                RemoteMail.SetDomainArchiveRules(usr.sessionStr, archiveRules);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainArchiveRules(usr.sessionStr, archiveRules);
            }
        }

        public static bool VerifyPath(UserData usr, string path)
        {
            try
            {
                // Returns the server's answer about the path.
                return RemoteMail.VerifyPath(usr.sessionStr, path);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                return RemoteMail.VerifyPath(usr.sessionStr, path);
            }
        }

        #region User Group Methods

        public static UserGroup[] GetUserGroupsByUser(UserData usr, string domainName, string userName, bool includeUserNames)
        {
            // The empty array is replaced by the server's result. includeUserNames is passed
            // through to the server.
            UserGroup[] retVal = new UserGroup[0];
            try
            {
                retVal = RemoteMail.GetUserGroupsByUser(usr.sessionStr, domainName, userName, includeUserNames);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUserGroupsByUser(usr.sessionStr, domainName, userName, includeUserNames);
            }
            return retVal;
        }

        public static UserGroupCollection GetUserGroupCollection(UserData usr, string domainName)
        {
            // The new collection is replaced by the server's result on either attempt.
            UserGroupCollection retVal = new UserGroupCollection();
            try
            {
                retVal = RemoteMail.GetUserGroupCollection(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUserGroupCollection(usr.sessionStr, domainName);
            }
            return retVal;
        }

        public static UserGroup GetUserGroup(UserData usr, string domainName, string guid)
        {
            UserGroup retVal = null;
            try
            {
                // Fetches one group by its guid within the domain.
                retVal = RemoteMail.GetUserGroup(usr.sessionStr, domainName, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUserGroup(usr.sessionStr, domainName, guid);
            }
            return retVal;
        }

        public static void RemoveUserGroup(UserData usr, string domain, string guid)
        {
            try
            {
                // Removes the group by guid within the domain.
                RemoteMail.RemoveUserGroup(usr.sessionStr, domain, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveUserGroup(usr.sessionStr, domain, guid);
            }
        }

        public static void AddUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            try
            {
                // Sends the group object as given.
                RemoteMail.AddUserGroup(usr.sessionStr, domain, userGroup);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUserGroup(usr.sessionStr, domain, userGroup);
            }
        }

        public static void UpdateUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            try
            {
                // Sends the complete updated group object.
                RemoteMail.UpdateUserGroup(usr.sessionStr, domain, userGroup);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUserGroup(usr.sessionStr, domain, userGroup);
            }
        }

        #endregion User Group Methods

        /// <summary>
        /// Gets the recipients of the delayed message
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static SpoolMessageRecipient[] ListSpoolMessageRecipients(UserData usr, string filename, string spoolName)
        {
            SpoolMessageRecipient[] returnVal = null;
            try
            {
                // Recipients are looked up by spool file name and spool name.
                returnVal = RemoteSpool.ListRecipients(usr.sessionStr, filename, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteSpool.ListRecipients(usr.sessionStr, filename, spoolName);
            }
            return returnVal;
        }


        public static MailListListingItem[] GetMailListNames(UserData usr, string domainName)
        {
            MailListListingItem[] returnVal = null;
            try
            {
                // Returns the listing items for every mail list in the domain.
                returnVal = RemoteMail.GetMailListNames(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetMailListNames(usr.sessionStr, domainName);
            }
            return returnVal;
        }


        public static MessageData GetSpoolMessage(UserData usr, string filename, string spoolName)
        {
            MessageData returnVal = null;
            try
            {
                // The spool message is returned without the header decoding that GetMessage
                // applies.
                returnVal = RemoteSpool.GetSpoolMessage(usr.sessionStr, filename, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteSpool.GetSpoolMessage(usr.sessionStr, filename, spoolName);
            }
            return returnVal;
        }

        /// <summary>
        /// returns the number of mail queue spool items
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static int GetSpoolMessageCount(UserData usr, bool reload)
        {
            int returnVal = 0;
            try
            {
                // reload is passed to the server on both attempts.
                returnVal = RemoteSpool.GetSpoolMessageCount(usr.sessionStr, reload);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteSpool.GetSpoolMessageCount(usr.sessionStr, reload);
            }
            return returnVal;
        }

        /// <summary>
        /// returns the number of new spool items
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static int GetDecludeMessageCount(UserData usr, bool reload)
        {
            int returnVal = 0;
            try
            {
                // Same as GetSpoolMessageCount, using the server's second counter.
                returnVal = RemoteSpool.GetDecludeMessageCount(usr.sessionStr,reload);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteSpool.GetDecludeMessageCount(usr.sessionStr, reload);
            }
            return returnVal;
        }

        /// <summary>
        /// Gets the mailbox information
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static MailboxInformation GetMailboxInformation(UserData usr, string email)
        {
            MailboxInformation returnVal = null;
            try
            {
                // Returns the mailbox information object unchanged.
                returnVal = RemoteMail.GetMailboxInformation(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                returnVal = RemoteMail.GetMailboxInformation(usr.sessionStr, email);
            }
            return returnVal;
        }

        /// <summary>
        /// Clear a folder
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="folderName"></param>
        public static void ClearFolder(UserData usr, string email, string folderName)
        {
            try
            {
                // The folder is named within the mailbox given by email.
                RemoteMail.ClearFolder(usr.sessionStr, email, folderName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.ClearFolder(usr.sessionStr, email, folderName);
            }
        }

        #region Mail Lists

        /// <summary>
        /// Gets the main settings
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <returns></returns>
        public static MailListBaseSettings GetMailListMainSettings(UserData usr, string listAddress)
        {
            MailListBaseSettings retVal = null;
            try
            {
                // Lists are addressed by their full list address.
                retVal = RemoteMail.GetMailListMainSettings(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetMailListMainSettings(usr.sessionStr, listAddress);
            }
            return retVal;
        }

        public static void AddMailList(UserData usr, string domain, string listName,
                    string moderatorEmail, string description)
        {
            try
            {
                // Creates the list from its name, domain, moderator and description.
                RemoteMail.AddMailList(usr.sessionStr, domain, listName, moderatorEmail, description);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddMailList(usr.sessionStr, domain, listName, moderatorEmail, description);
            }
        }

        /// <summary>
        /// Sets the main settings
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="settings"></param>
        public static void SetMailListMainSettings(UserData usr, string listAddress,
            MailListBaseSettings settings)
        {
            try
            {
                // Writes the full base settings object for the list.
                RemoteMail.SetMailListMainSettings(usr.sessionStr, listAddress, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListMainSettings(usr.sessionStr, listAddress, settings);
            }
        }


        public static void SetMailListDigestSettings(UserData usr, string listAddress,
            MailListDigestSettings settings)
        {
            try
            {
                // Writes the digest settings, which are kept apart from the base settings.
                RemoteMail.SetMailListDigestSettings(usr.sessionStr, listAddress, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListDigestSettings(usr.sessionStr, listAddress, settings);
            }
        }


        public static MailListDigestSettings GetMailListDigestSettings(UserData usr, string listAddress)
        {
            MailListDigestSettings retVal = null;
            try
            {
                // Returns the digest settings separately from the main settings.
                retVal = RemoteMail.GetMailListDigestSettings(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetMailListDigestSettings(usr.sessionStr, listAddress);
            }
            return retVal;
        }
        /// <summary>
        /// Deletes the specified maillist.
        /// </summary>
        /// <param name="USER"></param>
        public static void DeleteMailList(UserData usr, string listAddress)
        {
            try
            {
                // Deletes the list by address.
                RemoteMail.DeleteMailList(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteMailList(usr.sessionStr, listAddress);
            }
        }

        /// <summary>
        /// Sets the specified file
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="fileType"></param>
        /// <param name="text"></param>
        public static void SetMailListFile(UserData usr, string listAddress, MailListFileType fileType,
            string text)
        {
            try
            {
                // fileType chooses which list file the text replaces.
                RemoteMail.SetMailListFile(usr.sessionStr, listAddress, fileType, text);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListFile(usr.sessionStr, listAddress, fileType, text);
            }
        }

        /// <summary>
        /// Returns the specified file
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static string GetMailListFile(UserData usr, string listAddress, MailListFileType fileType)
        {
            string retVal = null;
            try
            {
                // Returns the text of the chosen list file.
                retVal = RemoteMail.GetMailListFile(usr.sessionStr, listAddress, fileType);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetMailListFile(usr.sessionStr, listAddress, fileType);
            }
            return retVal;
        }

        /// <summary>
        /// Sends the digest for the specified list
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        public static void SendDigestList(UserData USER, string listAddress)
        {
            try
            {
                // Goes through RemoteSpool instead of RemoteMail, with the same retry on time-out.
                RemoteSpool.SendMailListDigest(USER.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                RemoteSpool.SendMailListDigest(USER.sessionStr, listAddress);
            }
        }


        /// <summary>
        /// Gets the specified list
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="listType"></param>
        /// <returns></returns>
        public static string[] GetMailListSubscribers(UserData usr, string listAddress, ListTypes listType)
        {
            string[] retStr = null;
            try
            {
                // Each ListTypes value selects its own remote getter. Any other value throws a
                // plain Exception that the time-out handler does not catch, so it reaches the
                // caller. The retry repeats the same dispatch with the new session.
                if (listType == ListTypes.ListSubscribers)
                    retStr = RemoteMail.GetMailListSubscribers(usr.sessionStr, listAddress);
                else if (listType == ListTypes.DigestSubscribers)
                    retStr = RemoteMail.GetMailListDigestSubscribers(usr.sessionStr, listAddress);
                else if (listType == ListTypes.PosterList)
                    retStr = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                else if (listType == ListTypes.KillList)
                    retStr = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                if (listType == ListTypes.ListSubscribers)
                    retStr = RemoteMail.GetMailListSubscribers(usr.sessionStr, listAddress);
                else if (listType == ListTypes.DigestSubscribers)
                    retStr = RemoteMail.GetMailListDigestSubscribers(usr.sessionStr, listAddress);
                else if (listType == ListTypes.PosterList)
                    retStr = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                else if (listType == ListTypes.KillList)
                    retStr = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
            return retStr;
        }

        /// <summary>
        /// Sets the mail list subscribers
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="subscribers"></param>
        /// <param name="listType"></param>
        public static void SetMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
        {
            try
            {
                // Same dispatch as GetMailListSubscribers, with each branch replacing the whole
                // chosen list.
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.SetMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.SetMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.KillList)
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, subscribers);
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.SetMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.SetMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.KillList)
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, subscribers);
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
        }

        /// <summary>
        /// Adds the specified subscribers
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="subscribers"></param>
        /// <param name="listType"></param>
        public static void AddMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
        {
            try
            {
                // List and digest subscribers have server-side add calls. The poster and kill
                // lists are extended here by reading the current list, appending the new entries
                // and writing the whole list back.
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.AddMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.AddMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                {
                    // There is no de-duplication: a current list ["a"] plus ["a", "b"] is written
                    // as ["a", "a", "b"].
                    ArrayList allSubscribers = new ArrayList();
                    allSubscribers.AddRange(
                        RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress));
                    allSubscribers.AddRange(subscribers);
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])allSubscribers.ToArray(typeof(string)));
                }
                else if (listType == ListTypes.KillList)
                {
                    ArrayList allSubscribers = new ArrayList();
                    allSubscribers.AddRange(
                        RemoteMail.GetMailListKillList(usr.sessionStr, listAddress));
                    allSubscribers.AddRange(subscribers);
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])allSubscribers.ToArray(typeof(string)));
                }
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
            catch (SessionTimeOutException)
            {
                // A time-out during the write step reruns the read as well, so the new entries are
                // appended to a fresh copy of the list.
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.AddMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.AddMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                {
                    ArrayList allSubscribers = new ArrayList();
                    allSubscribers.AddRange(
                        RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress));
                    allSubscribers.AddRange(subscribers);
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])allSubscribers.ToArray(typeof(string)));
                }
                else if (listType == ListTypes.KillList)
                {
                    ArrayList allSubscribers = new ArrayList();
                    allSubscribers.AddRange(
                        RemoteMail.GetMailListKillList(usr.sessionStr, listAddress));
                    allSubscribers.AddRange(subscribers);
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])allSubscribers.ToArray(typeof(string)));
                }
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
        }
        /// <summary>
        /// Removes the specified subscribers
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="listAddress"></param>
        /// <param name="subscribers"></param>
        public static void RemoveMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
        {
            try
            {
                // For poster and kill lists, matching is case-insensitive: every old entry equal
                // to any given subscriber, ignoring case, is removed. Example: old ["A@x", "b@x"]
                // with remove ["a@X"] gives ["b@x"].
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.RemoveMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.RemoveMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                {
                    string[] subscribersOld = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                    ArrayList subscribers1 = new ArrayList(subscribersOld.Length);
                    subscribers1.AddRange(subscribersOld);
                    foreach (string sub in subscribersOld)
                    {
                        foreach (string s in subscribers)
                        {
                            if (String.Compare(sub, s, true) == 0)
                            {
                                // ArrayList.Remove deletes the first occurrence of that exact old
                                // string. Since the outer loop visits each occurrence, duplicates
                                // such as ["a", "a"] are both removed when "a" is given.
                                subscribers1.Remove(sub);
                            }
                        }
                    }
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])subscribers1.ToArray(typeof(string)));
                }
                else if (listType == ListTypes.KillList)
                {
                    string[] subscribersOld = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                    ArrayList subscribers1 = new ArrayList(subscribersOld.Length);
                    subscribers1.AddRange(subscribersOld);
                    foreach (string sub in subscribersOld)
                    {
                        foreach (string s in subscribers)
                        {
                            if (String.Compare(sub, s, true) == 0)
                            {
                                // Same removal rule for the kill list as for the poster list
                                // above.
                                subscribers1.Remove(sub);
                            }
                        }
                    }
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])subscribers1.ToArray(typeof(string)));
                }
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
            catch (SessionTimeOutException)
            {
                // The retry repeats the entire read-filter-write with the new session, starting
                // from a fresh read.
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                if (listType == ListTypes.ListSubscribers)
                    RemoteMail.RemoveMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.DigestSubscribers)
                    RemoteMail.RemoveMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                else if (listType == ListTypes.PosterList)
                {
                    string[] subscribersOld = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                    ArrayList subscribers1 = new ArrayList(subscribersOld.Length);
                    subscribers1.AddRange(subscribersOld);
                    foreach (string sub in subscribersOld)
                    {
                        foreach (string s in subscribers)
                        {
                            if (String.Compare(sub, s, true) == 0)
                            {
                                subscribers1.Remove(sub);
                            }
                        }
                    }
                    RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])subscribers1.ToArray(typeof(string)));
                }
                else if (listType == ListTypes.KillList)
                {
                    string[] subscribersOld = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                    ArrayList subscribers1 = new ArrayList(subscribersOld.Length);
                    subscribers1.AddRange(subscribersOld);
                    foreach (string sub in subscribersOld)
                    {
                        foreach (string s in subscribers)
                        {
                            if (String.Compare(sub, s, true) == 0)
                            {
                                subscribers1.Remove(sub);
                            }
                        }
                    }
                    RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])subscribers1.ToArray(typeof(string)));
                }
                else
                    throw new Exception("Unknown ListType: " + listType.ToString());
            }
        }
        #endregion

        #region IpAccess
        /// <summary>
        /// Gets a list of IPAddresses that are assigned to the server.
        /// </summary>
        /// <returns></returns>
        public static IPAddress[] GetIPs(UserData USER)
        {
            // No session is sent, and every exception is swallowed, so a failure returns an empty
            // array rather than throwing.
            IPAddress[] returnVal = new IPAddress[0];

            try
            {
                returnVal = RemoteServers.GetIpList();
            }
            catch { }

            return returnVal;
        }
        /// <summary>
        /// Gets the IPAccessData list for the specified server type
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static IPAccessData[] GetIpAccess(UserData USER, ServerType serverType)
        {
            try
            {
                // serverType picks which server's access list is returned.
                return RemoteMail.GetIpAccess(USER.sessionStr, serverType);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                return RemoteMail.GetIpAccess(USER.sessionStr, serverType);
            }
        }

        /// <summary>
        /// Sets the IPAccessData list for the specified server type
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="ipAccessDataArr"></param>
        /// <param name="serverType"></param>
        public static void SetIpAccess(UserData USER, IPAccessData[] ipAccessDataArr, ServerType serverType)
        {
            try
            {
                // Replaces the whole access list for that server type.
                RemoteMail.SetIpAccess(USER.sessionStr, ipAccessDataArr, serverType);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                RemoteMail.SetIpAccess(USER.sessionStr, ipAccessDataArr, serverType);
            }
        }

        /// <summary>
        /// Gets the temporary IP blocking list
        /// </summary>
        /// <param name="USER"></param>
        /// <returns></returns>
        public static TemporaryIPBlockingData[] GetTemporaryIPBlockingList(UserData USER)
        {
            try
            {
                // Returns the temporary blocking rules as the server holds them.
                return RemoteMail.GetTemporaryIPBlockingList(USER.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                return RemoteMail.GetTemporaryIPBlockingList(USER.sessionStr);
            }
        }
        public static void SetTemporaryIPBlockingList(UserData USER, TemporaryIPBlockingData[] tbd)
        {
            try
            {
                // Replaces the temporary blocking list in one call.
                RemoteMail.SetTemporaryIPBlockingList(USER.sessionStr,tbd);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                RemoteMail.SetTemporaryIPBlockingList(USER.sessionStr, tbd);
            }
        }

        #endregion

        #region Message Management

        public static string GetFullMessageText(UserData USER, string email, string folder, uint uid)
        {
            try
            {
                // Returns the server's text for the message, with no header decoding.
                return RemoteMail.GetFullMessageText(USER.sessionStr, email, folder, uid);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                return RemoteMail.GetFullMessageText(USER.sessionStr, email, folder, uid);
            }
        }

        public static void MoveMessagesToDeletedItems(UserData USER, string email, string folder)
        {
            try
            {
                // Takes a folder rather than uids. DeleteMessages calls it after flagging the
                // chosen messages.
                RemoteMail.MoveMessagesToDeletedItems(USER.sessionStr, email, folder);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                RemoteMail.MoveMessagesToDeletedItems(USER.sessionStr, email, folder);
            }
        }
        #endregion

        public static void RenameDomain(UserData USER, string oldName, string newName)
        {
            try
            {
                // The domain is renamed by its old and new names; the retry repeats both.
                RemoteMail.RenameDomain(USER.sessionStr, oldName, newName);
            }
            catch (SessionTimeOutException)
            {
                USER = RemoteWrapper.Login(USER.EmailAddress, USER.password);
                RemoteMail.RenameDomain(USER.sessionStr, oldName, newName);
            }
        }

        [Obsolete]
        public static void AddContact(UserData USER, string email, ContactData cd)
        {
            // Adds a single contact by wrapping it in a one-element array.
            AddContacts(USER, email, new ContactData[] { cd });
        }
        [Obsolete]
        public static void AddContacts(UserData USER, string email, ContactData[] newContacts)
        {
            // Appends newContacts after the existing contacts, without checking for duplicates,
            // and writes the book back with null groups and favorites. The obsolete GetAddressBook
            // used here throws if any existing contact has a blank guid, which stops the add
            // before anything is written.
            ContactData[] contactData = GetAddressBook(USER,email);
            ContactData[] joinedData = new ContactData[contactData.Length + newContacts.Length];

            contactData.CopyTo(joinedData, 0);
            newContacts.CopyTo(joinedData, contactData.Length);
            SetAddressBook(USER,email,joinedData,null,null);
        }


        public static void DeleteMessage(UserData USER, string ownerEmail, string folder, uint uid, bool DoNotMove)
        {
            // A single uid is deleted with the same rules as a batch.
            DeleteMessages(USER, ownerEmail, folder, new uint[] { uid }, DoNotMove);
        }
        public static void DeleteMessages(UserData USER, string ownerEmail, string folder, uint[] uids, bool DoNotMove)
        {
            // The owner's delete option is read once per call and drives all three steps below.
            DeleteOptionType deleteOption = GetUsersMailSettings(USER, ownerEmail).deleteOption;

            // Compared after invariant lowercasing, so both "Deleted Items" and "DELETED ITEMS"
            // count as that folder.
            bool isInDeletedItemsFolder = folder.ToLower(CultureInfo.InvariantCulture) == "deleted items";

            //mark the messages as read and deleted
            foreach (uint uid in uids)
            {
                // A failure to flag one uid is swallowed, so the remaining uids are still flagged
                // and the later steps still run.
                try
                {
                    MarkMessageAsDeleted(USER, ownerEmail, folder, uid);
                }
                catch { }
            }

            //move messages to the deleted items folder only when
            //the delete option is move-then-delete, DoNotMove is
            //false and the folder messages live in isn't already the deleted items
            if (deleteOption == DeleteOptionType.MoveToDeletedFolder && !DoNotMove && !isInDeletedItemsFolder)
            {
                MoveMessagesToDeletedItems(USER, ownerEmail, folder);
            }

            // The folder name cache is refreshed whenever the option is move-to-deleted and
            // DoNotMove is false. This includes the case where the folder already is Deleted Items
            // and nothing was moved.
            if (deleteOption == DeleteOptionType.MoveToDeletedFolder && !DoNotMove)
                UserCache.UpdateFolderNames(USER, ownerEmail);

            //expunge the folder if deleting the messages is allowed and moving the message has either
            //been disabled by the user or the messages live in the deleted items folder (so they don't hang out)
            if (deleteOption == DeleteOptionType.AutoPurge ||
                isInDeletedItemsFolder ||
                (deleteOption == DeleteOptionType.MoveToDeletedFolder && DoNotMove != false))
            {
                // Worked cases: AutoPurge in Inbox flags, then expunges. MoveToDeletedFolder in
                // Inbox with DoNotMove false flags, moves and refreshes the cache without
                // expunging, while the same in Deleted Items flags, refreshes and expunges.
                // MoveToDeletedFolder with DoNotMove true, as MoveMessage uses it, flags and
                // expunges.
                ExpungeMessages(USER, ownerEmail, folder);
            }
        }

        public static void ForceGarbageCollection(UserData userData)
        {
            try
            {
                // Sends only the session; the server carries out the collection.
                RemoteMail.ForceGarbageCollection(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.ForceGarbageCollection(userData.sessionStr);
            }
        }

        public static void ForceCleanCache(UserData userData)
        {
            try
            {
                // Calls RemoteMail.CleanCache with the session.
                RemoteMail.CleanCache(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.CleanCache(userData.sessionStr);
            }
        }

        public static void ForceFreeMemory(UserData userData)
        {
            try
            {
                // Calls RemoteMail.FreeMemory with the session.
                RemoteMail.FreeMemory(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.FreeMemory(userData.sessionStr);
            }
        }

        #region LDAP Methods

        public static LDAP_Group[] LDAP_GetGroups(string domain, UserData userData)
        {
            // The LDAP calls send no session. The re-login in the handler only refreshes the local
            // UserData before the identical call is repeated.
            try { return RemoteMail.LDAP_GetGroups(domain); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetGroups(domain);
            }
        }

        public static bool LDAP_IsAnonymousAccessEnabled(UserData userData)
        {
            // Returns the server's current setting directly.
            try { return RemoteMail.LDAP_IsAnonymousAccessEnabled(); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_IsAnonymousAccessEnabled();
            }
        }

        public static void LDAP_SetAnonymousAccess(UserData userData, bool enabled)
        {
            // enabled is sent as given on both attempts.
            try { RemoteMail.LDAP_SetAnonymousAccess(enabled); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_SetAnonymousAccess(enabled);
            }
        }

        public static string[] LDAP_GetDefaultGroupDomains(UserData userData)
        {
            // Returns the list of default group domains.
            try { return RemoteMail.LDAP_GetDefaultGroupDomains(); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetDefaultGroupDomains();
            }
        }

        public static LDAP_Group[] LDAP_GetOtherGroups(string domain, UserData userData)
        {
            // Same pattern as LDAP_GetGroups, for the other groups of the domain.
            try { return RemoteMail.LDAP_GetOtherGroups(domain); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetOtherGroups(domain);
            }
        }

        public static LDAP_Group LDAP_GetGroup(string groupID, UserData userData)
        {
            // Fetches one group by its ID string.
            try { return RemoteMail.LDAP_GetGroup(groupID); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetGroup(groupID);
            }
        }

        public static void LDAP_AddGroup(LDAP_Group group, UserData userData)
        {
            // Sends the group object as given.
            try { RemoteMail.LDAP_AddGroup(group); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_AddGroup(group);
            }
        }

        public static void LDAP_DeleteGroup(string groupID, UserData userData)
        {
            // Deletes by group ID.
            try { RemoteMail.LDAP_DeleteGroup(groupID); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_DeleteGroup(groupID);
            }
        }

        public static void LDAP_UpdateDefaultGroupDomains(string[] domains, UserData userData)
        {
            // Replaces the default group domains with the given array.
            try { RemoteMail.LDAP_UpdateDefaultGroupDomains(domains); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_UpdateDefaultGroupDomains(domains);
            }
        }

        public static bool LDAP_DoesGroupExist(string name, UserData userData)
        {
            // Returns the server's answer for the given name.
            try { return RemoteMail.LDAP_DoesGroupExist(name); }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_DoesGroupExist(name);
            }
        }

        #endregion LDAP Methods

        public static ContactData[] GetActiveDirectoryUsers(UserData userData, string fqdn, bool handleErrors)
        {
            try
            {
                // fqdn and handleErrors are passed straight through; no session is sent.
                return RemoteMail.GetActiveDirectoryUsers(fqdn, handleErrors);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                return RemoteMail.GetActiveDirectoryUsers(fqdn, handleErrors);
            }
        }

        #region Sharing Methods

        /// <summary>
        /// Checks to see if an item is shared by reference with the username and share id passed
        /// </summary>
        public static bool IsItemShared(UserData owner, global::ZallaLio.RemoteInterface.Sharing.SharingItem item, string shareID)
        {
            try
            {
                // The sharing calls take the whole UserData, not only the session string. On a
                // time-out, the re-logged-in object is passed instead.
                return RemoteMail.IsItemShared(owner, item, shareID);
            }
            catch (SessionTimeOutException)
            {
                owner = RemoteWrapper.Login(owner.EmailAddress, owner.password);
                return RemoteMail.IsItemShared(owner, item, shareID);
            }
        }

        /// <summary>
        /// Gets a list of common username or group names that the item passed has been shared with
        /// </summary>
        public static global::ZallaLio.RemoteInterface.Sharing.ShareUser[] GetShareUsers(UserData owner, global::ZallaLio.RemoteInterface.Sharing.SharingItem sharingItem, string shareID)
        {
            try
            {
                // Returns the share users for the item and share ID.
                return RemoteMail.GetShareUsers(owner, sharingItem, shareID);
            }
            catch (SessionTimeOutException)
            {
                owner = RemoteWrapper.Login(owner.EmailAddress, owner.password);
                return RemoteMail.GetShareUsers(owner, sharingItem, shareID);
            }
        }

        /// <summary>
        /// Shares the item with the array of username/groups.
        /// </summary>
        public static void ShareItem(UserData itemOwner, global::ZallaLio.RemoteInterface.Sharing.SharingItem sharingItem, string shareID,
                                     global::ZallaLio.RemoteInterface.Sharing.ShareUser[] shareusers)
        {
            try
            {
                // shareusers is sent as given, together with the owner's UserData.
                RemoteMail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
            }
            catch (SessionTimeOutException)
            {
                itemOwner = RemoteWrapper.Login(itemOwner.EmailAddress, itemOwner.password);
                RemoteMail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
            }
        }

        /// <summary>
        /// Removes whether the user id passed is a group or user.
        /// </summary>
        public static void RemoveShareuserFromShare(UserData owner, global::ZallaLio.RemoteInterface.Sharing.SharingItem item, string shareID, bool shareuserIsUserGroup,
                                                    string shareuserID)
        {
            try
            {
                // shareuserIsUserGroup tells the server whether shareuserID names a group or a
                // single user.
                RemoteMail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
            }
            catch (SessionTimeOutException)
            {
                owner = RemoteWrapper.Login(owner.EmailAddress, owner.password);
                RemoteMail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
            }
        }

        /// <summary>
        /// Gets an individual share used.
        /// </summary>
        public static global::ZallaLio.RemoteInterface.Sharing.ShareUser GetShareUser(UserData owner, global::ZallaLio.RemoteInterface.Sharing.SharingItem sharingItem, string shareID, string shareuserID,
                                                   bool shareuserIsGroup)
        {
            try
            {
                // The same group-or-user flag decides how shareuserID is read.
                return RemoteMail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
            }
            catch (SessionTimeOutException)
            {
                owner = RemoteWrapper.Login(owner.EmailAddress, owner.password);
                return RemoteMail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
            }
        }

        /// <summary>
        /// Gets all of the connectors to other users shares.
        /// </summary>
        public static global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] GetUsersShareConnectors(UserData user)
        {
            try
            {
                // Unlike the other sharing calls, this one sends the session string and the user's
                // own address rather than the UserData.
                return RemoteMail.GetUsersShareConnectors(user.sessionStr, user.EmailAddress);
            }
            catch (SessionTimeOutException)
            {
                user = RemoteWrapper.Login(user.EmailAddress, user.password);
                return RemoteMail.GetUsersShareConnectors(user.sessionStr, user.EmailAddress);
            }
        }
        public static global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] GetSharesAvailableToUser(UserData user)
        {
            try
            {
                // Passes the whole UserData; on retry the new object is passed.
                return RemoteMail.GetSharesAvailableToUser(user);
            }
            catch (SessionTimeOutException)
            {
                user = RemoteWrapper.Login(user.EmailAddress, user.password);
                return RemoteMail.GetSharesAvailableToUser(user);
            }
        }

        public static global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, global::ZallaLio.RemoteInterface.Sharing.SharingItem item, string itemID)
        {
            try
            {
                // The share is found by its owner's user name, the item type and the item ID.
                return RemoteMail.GetAvailableShare(user, ownerUsername, item, itemID);
            }
            catch (SessionTimeOutException)
            {
                user = RemoteWrapper.Login(user.EmailAddress, user.password);
                return RemoteMail.GetAvailableShare(user, ownerUsername, item, itemID);
            }
        }

        /// <summary>
        /// Connects to a share (including the acceptance of any passwords the share has on it)
        /// </summary>
        public static bool ConnectToShare(UserData user, global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData connector)
        {
            try
            {
                // Returns the server's boolean result for the connection attempt.
                return RemoteMail.ConnectToShare(user, connector);
            }
            catch (SessionTimeOutException)
            {
                user = RemoteWrapper.Login(user.EmailAddress, user.password);
                return RemoteMail.ConnectToShare(user, connector);
            }
        }

        /// <summary>
        /// Removes the connection to a share by discarding the file connection.
        /// </summary>
        public static void DisconnectFromShare(UserData user, string owner, global::ZallaLio.RemoteInterface.Sharing.SharingItem type, string itemID)
        {
            try
            {
                // The share is named by owner, item type and item ID, the same addressing used by
                // GetAvailableShare.
                RemoteMail.DisconnectFromShare(user, owner, type, itemID);
            }
            catch (SessionTimeOutException)
            {
                user = RemoteWrapper.Login(user.EmailAddress, user.password);
                RemoteMail.DisconnectFromShare(user, owner, type, itemID);
            }
        }

        #endregion
    }
}
