/*
 * Wraps the remote mail service's message operations: flag updates, copy and move, spam and
 * not-spam reports, draft saving, sending, and folder listings. Calls either go through
 * SessionCallWithConnection or follow an inline pattern. In that pattern the code checks the
 * connection, makes the remote call inside a named RemotingTracker and, on failure, calls
 * RefreshSession with the user's credentials and a ref to the UserData, then repeats the call once
 * with usr.SessionStr. The inline versions differ in what they catch (any exception or only
 * SessionTimeOutException) and in how they build the login name for the refresh. MoveMessage and
 * MoveMessagesWithDelete build on CopyMessage and CopyMessageAndDeleteOriginal.
 */
using System;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Runs to, from, subject, cc and bcc through FindAndDecodeWords and writes each result
        /// back, so the MessageData object is changed in place.
        /// </summary>
        private static void DecodeMessageData(ZallaLio.Config.Messages.MessageData msg)
        {
            msg.to = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.to);
            msg.from = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.from);
            msg.subject = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.subject);
            msg.cc = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.cc);
            msg.bcc = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.bcc);
        }

        /// <summary>
        /// Same in-place treatment for a listing entry, but only for From and Subject.
        /// GetMessageList applies it to every entry it returns.
        /// </summary>
        private static void DecodeMessageInfo(ZallaLio.RemoteInterface.DataClasses.MessageInfo msg)
        {
            msg.From = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.From);
            msg.Subject = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(msg.Subject);
        }

        /// <summary>
        /// The three StoreMessageFlags overloads differ only in what they forward: an array of ids,
        /// a single id, or a single id plus ignoreEvent. Each calls the service overload of the
        /// same shape through SessionCallWithConnection.
        /// </summary>
        public static void StoreMessageFlags(ZallaLio.RemoteInterface.DataClasses.UserData usr, string email,
            string folder, uint[] messageID, ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags)
        {
            SessionCallWithConnection(
                usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.StoreMessageFlags(sessionStr, email, folder,
                        messageID, flags));
        }

        public static void StoreMessageFlags(ZallaLio.RemoteInterface.DataClasses.UserData usr, string email,
            string folder, uint messageID, ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags)
        {
            SessionCallWithConnection(
                usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.StoreMessageFlags(sessionStr, email, folder,
                        messageID, flags));
        }

        public static void StoreMessageFlags(ZallaLio.RemoteInterface.DataClasses.UserData usr, string email,
            string folder, uint messageID, ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags,
            bool ignoreEvent)
        {
            SessionCallWithConnection(
                usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.StoreMessageFlags(sessionStr, email, folder,
                        messageID, flags, ignoreEvent));
        }

        /// <summary>
        /// Returns the id array that the service gives back for the copies. The service also
        /// receives the acting user's EmailAddress. Its arguments put owner before folder at both
        /// ends, while this method's own parameters put destFolder before destOwnerEmail.
        /// </summary>
        public static uint[] CopyMessage(ZallaLio.RemoteInterface.DataClasses.UserData usr, 
            string sourceOwnerEmail, string sourceFolder, uint[] messagesToCopy,
            string destFolder, string destOwnerEmail)
        {
            uint[] id;
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("CopyMessage"))
                {
                    id = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.CopyMessage(
                        usr.SessionStr, usr.EmailAddress, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messagesToCopy);
                }
            }
            catch
            {
                // we get this error if the session string times out

                RefreshSession(usr.EmailAddress, usr.Password, ref usr);

                // Reached after any exception from the first attempt, of any type, once
                // RefreshSession has run with usr.EmailAddress and usr.Password. A failure in this
                // second attempt is not caught and goes to the caller.
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("CopyMessage"))
                {
                    id = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.CopyMessage(
                        usr.SessionStr, usr.EmailAddress, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messagesToCopy);
                }
            }
            return id;
        }



        /// <summary>
        /// Works like CopyMessage, but calls the service's CopyMessageAndDeleteOriginal and passes
        /// doNotMove through. The service fills updateUserFolder through a ref argument, and
        /// MoveMessagesWithDelete reloads the cached folder names when it comes back true.
        /// </summary>
        public static uint[] CopyMessageAndDeleteOriginal(
            ZallaLio.RemoteInterface.DataClasses.UserData usr, string sourceOwnerEmail, string sourceFolder, uint[] messagesToCopy,
            string destFolder, string destOwnerEmail, bool doNotMove, out bool updateUserFolder)
        {
            // Rejected before any remote call. The string comparison is ordinal and
            // case-sensitive, so folders "Inbox" and "INBOX" of the same owner pass this check.
            if (sourceOwnerEmail == destOwnerEmail && sourceFolder == destFolder)
                throw new System.Exception("EXCEPTION.SOURCE_AND_DESTINATION_SAME");

            // Set before the try because an out parameter must be definitely assigned before it
            // can be passed by ref to the remote call.
            updateUserFolder = false;
            uint[] id;
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("CopyMessageAndDeleteOriginal"))
                {
                    id = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.CopyMessageAndDeleteOriginal(
                        usr.SessionStr, usr.EmailAddress, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messagesToCopy, doNotMove, ref updateUserFolder);
                }
            }
            catch
            {
                // we get this error if the session string times out

                RefreshSession(usr.EmailAddress, usr.Password, ref usr);

                // As in CopyMessage, any exception leads to one session refresh and one more
                // attempt with the same arguments.
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("CopyMessageAndDeleteOriginal"))
                {
                    id = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.CopyMessageAndDeleteOriginal(
                        usr.SessionStr, usr.EmailAddress, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messagesToCopy, doNotMove, ref updateUserFolder);
                }
            }
            return id;
        }

        /// <summary>
        /// Moves one message by copying it with CopyMessage and then calling DeleteMessage on the
        /// original, with true as the last argument.
        /// </summary>
        public static void MoveMessage(ZallaLio.RemoteInterface.DataClasses.UserData usr, string sourceOwnerEmail,
            string sourceFolder, string destOwnerEmail, string destFolder, uint messageID, out uint newUid)
        {
            bool deleteOriginal = false;
            uint[] retMessages;
            try
            {
                retMessages = CopyMessage(usr, sourceOwnerEmail, sourceFolder, new uint[] { messageID }, destFolder, destOwnerEmail);
                deleteOriginal = true;
            }
            catch
            {
                // CopyMessage already refreshes and retries once on its own, so this point is
                // reached only after both of its attempts failed. This refresh uses the
                // RefreshSession(ref usr) overload and allows one more copy.
                RefreshSession(ref usr);

                retMessages = CopyMessage(usr, sourceOwnerEmail, sourceFolder, new uint[] { messageID }, destFolder, destOwnerEmail);
                deleteOriginal = true;
            }

            // An empty result maps to 0. For example, {} gives newUid 0 and {57} gives 57.
            newUid = retMessages.Length > 0 ? retMessages[0] : 0;

            // The delete runs only after a copy has returned, because a failed copy throws before
            // this line and leaves the source message in place.
            if (deleteOriginal)
                DeleteMessage(usr, sourceOwnerEmail, sourceFolder, messageID, true);
        }

        /// <summary>
        /// Moves a batch in a single service call through CopyMessageAndDeleteOriginal, with
        /// doNotMove set to true; the new ids come straight from that call.
        /// </summary>
        public static void MoveMessagesWithDelete(ZallaLio.RemoteInterface.DataClasses.UserData usr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageIDs, out uint[] newUids)
        {
            bool updateUserFolder = false;
            try
            {
                newUids = CopyMessageAndDeleteOriginal(usr, sourceOwnerEmail, sourceFolder, messageIDs, destFolder, destOwnerEmail, true, out updateUserFolder);

                // When the service sets updateUserFolder, UserCache.UpdateFolderNames reloads the
                // cached folder names of the source owner.
                if (updateUserFolder)
                    HelperClasses.Users.UserCache.UpdateFolderNames(usr, sourceOwnerEmail);
            }
            catch
            {
                // As in MoveMessage, the helper has already retried once inside. The folder-cache
                // update is repeated here because the one in the try block may not have run.
                RefreshSession(ref usr);

                newUids = CopyMessageAndDeleteOriginal(usr, sourceOwnerEmail, sourceFolder, messageIDs, destFolder, destOwnerEmail, true, out updateUserFolder);
                if (updateUserFolder)
                    HelperClasses.Users.UserCache.UpdateFolderNames(usr, sourceOwnerEmail);
            }
        }

        /// <summary>
        /// Reports a single message as spam. Only SessionTimeOutException leads to the refresh and
        /// retry; any other exception reaches the caller untouched.
        /// </summary>
        public static void ReportSpam(ZallaLio.RemoteInterface.DataClasses.UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportSpam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.SecurityFlags.IsSystemAdmin ? userData.UserName : userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                // The refresh logs in with the bare UserName for a system administrator, and
                // otherwise with UserName, "@" and Domain joined.
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportSpam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
        }

        /// <summary>
        /// Array form of ReportSpam, with the same timeout handling and login-name rule.
        /// </summary>
        public static void ReportSpam(ZallaLio.RemoteInterface.DataClasses.UserData userData, string emailAddress, string folderName, uint[] uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportSpam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.SecurityFlags.IsSystemAdmin ? userData.UserName : userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportSpam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
        }

        /// <summary>
        /// Calls the service's ReportHam method. The timeout handling and login-name rule match
        /// ReportSpam.
        /// </summary>
        public static void ReportNotSpam(ZallaLio.RemoteInterface.DataClasses.UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportNotSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportHam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.SecurityFlags.IsSystemAdmin ? userData.UserName : userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportNotSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportHam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
        }

        /// <summary>
        /// Array form of ReportNotSpam, also calling ReportHam.
        /// </summary>
        public static void ReportNotSpam(ZallaLio.RemoteInterface.DataClasses.UserData userData, string emailAddress, string folderName, uint[] uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportNotSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportHam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.SecurityFlags.IsSystemAdmin ? userData.UserName : userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("ReportNotSpam"))
                {
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.ReportHam(userData.SessionStr, emailAddress, folderName, uid);
                }
            }
        }

        /// <summary>
        /// Returns the uint that the service gives back for the saved draft. The return sits inside
        /// the using, so the tracker is disposed after the remote call ends. Only session timeouts
        /// are retried.
        /// </summary>
        public static uint SaveDraftMessage(ZallaLio.RemoteInterface.DataClasses.UserData userData, string emailAddress, string messageText)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("SaveDraftMessage"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SaveDraftMessage(userData.SessionStr, emailAddress, messageText);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.SecurityFlags.IsSystemAdmin ? userData.UserName : userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("SaveDraftMessage"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SaveDraftMessage(userData.SessionStr, emailAddress, messageText);
                }
            }
        }


        /// <summary>
        /// Only an empty recipient array is rejected here. A null array throws a
        /// NullReferenceException before any remote call.
        /// </summary>
        public static void SendMessageForSysAdmin(ZallaLio.RemoteInterface.DataClasses.UserData usr, string fromAddress, string[] recipients, string messageText)
        {
            if (recipients.Length == 0)
            {
                throw new System.Exception("The from address and recipient list cannot be empty.");
            }

            SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendMessageForSysAdmin(sessionStr, fromAddress,
                        recipients, messageText));
        }

        /// <summary>
        /// All arguments are forwarded unchanged; recipientType and html are only passed through
        /// here.
        /// </summary>
        public static void SendEmailToUsers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string recipientType, string from,
            string recipient, string toHeader, string subject, string messageText, bool html)
        {
            SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendEmailToUsers(sessionStr, recipientType,
                        from, recipient, toHeader, subject, messageText, html));
        }

        public static void SendReminder(ZallaLio.RemoteInterface.DataClasses.UserData usr, string recipientType, string recipient, string subject, string messageText)
        {
            SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendReminder(sessionStr, recipientType,
                        recipient, subject, messageText));
        }

        /// <summary>
        /// Rejects an empty recipient array, or a sender address that is empty or only whitespace
        /// ("  " trims to length 0). The MimeMessageCreator is turned into text with ToString
        /// inside the lambda, so the text is produced when the lambda runs.
        /// </summary>
        public static void SendMessage(ZallaLio.RemoteInterface.DataClasses.UserData usr, ZallaLio.Config.Messages.SendMessageArgs sendArgs, EvbeDex.Common.MIME.MimeMessageCreator messageText)
        {
            if (sendArgs.recipients.Length == 0 || sendArgs.senderAddress.Trim().Length == 0)
            {
                throw new System.Exception("The from address and recipient list cannot be empty.");
            }

            SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendMessage(sessionStr, sendArgs,
                        messageText.ToString()));
        }

        /// <summary>
        /// EmailAddress is copied into a local so the lambda captures the string rather than
        /// reading usr. The message is saved into folderPath under that address with the given
        /// flags and date, and the service's string result is returned.
        /// </summary>
        public static string SaveNewMessage(ZallaLio.RemoteInterface.DataClasses.UserData usr, string content, ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData mf, string folderPath, DateTime date)
        {
            var EmailAddress = usr.EmailAddress;

            return SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SaveNewMessage(sessionStr, EmailAddress, folderPath, content, mf, date));
        }


        /// <summary>
        /// saveInSentItems defaults to true and is forwarded. The same sender and recipient checks
        /// as in the SendMessageArgs overload run first.
        /// </summary>
        public static void SendMessage(ZallaLio.RemoteInterface.DataClasses.UserData usr, string fromAddress, string[] recipients, string messageText, bool saveInSentItems = true)
        {
            if (recipients.Length == 0 || fromAddress.Trim().Length == 0)
            {
                throw new System.Exception("The from address and recipient list cannot be empty.");
            }

            SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendMessage(sessionStr, fromAddress,
                        recipients, messageText, saveInSentItems));
        }

        /// <summary>
        /// Runs the same checks as SendMessage, but returns the string that the service gives back
        /// for the sent message.
        /// </summary>
        public static string SendMessageGetID(ZallaLio.RemoteInterface.DataClasses.UserData usr, string fromAddress, string[] recipients, string messageText)
        {
            if (recipients.Length == 0 || fromAddress.Trim().Length == 0)
            {
                throw new System.Exception("The from address and recipient list cannot be empty.");
            }

            return SessionCallWithConnection(usr,
                (sessionStr) =>
                    EvbeDex.ZallaLio.Remoting.RemoteMail.mail.SendMessageGetID(sessionStr, fromAddress,
                        recipients, messageText));
        }

        /// <summary>
        /// The refresh here always logs in as UserName@Domain. It has no system-administrator case,
        /// unlike ReportSpam and SaveDraftMessage.
        /// </summary>
        public static ZallaLio.Config.Messages.MessagesSince GetMessagesSince(ZallaLio.RemoteInterface.DataClasses.UserData userData, string ownerEmail, string folder, uint uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessagesSince"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessagesSince(userData.SessionStr, ownerEmail, folder, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessagesSince"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessagesSince(userData.SessionStr, ownerEmail, folder, uid);
                }
            }
        }

        /// <summary>
        /// Follows the GetMessagesSince pattern, including its login-name rule, but calls the
        /// service's GetMessagesAfterUID.
        /// </summary>
        public static ZallaLio.Config.Messages.MessagesSince GetMessagesAfterUID(ZallaLio.RemoteInterface.DataClasses.UserData userData, string ownerEmail, string folder, uint uid)
        {
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessagesAfterUID"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessagesAfterUID(userData.SessionStr, ownerEmail, folder, uid);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessagesAfterUID"))
                {
                    return EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessagesAfterUID(userData.SessionStr, ownerEmail, folder, uid);
                }
            }
        }

        /// <summary>
        /// Fetches one page of a folder listing: count entries from startIndex, ordered by sortType
        /// and SortAscending. The acting user's EmailAddress goes to the service along with
        /// ownerEmail.
        /// </summary>
        public static ZallaLio.RemoteInterface.DataClasses.MessageListing GetMessageList(ZallaLio.RemoteInterface.DataClasses.UserData userData, string ownerEmail, string folder, int startIndex, int count, ZallaLio.RemoteInterface.DataClasses.MessageSortType sortType, bool SortAscending)
        {
            // None is replaced with Date (the sent date), so the server always gets a real sort key.
            if (sortType == ZallaLio.RemoteInterface.DataClasses.MessageSortType.None)
                sortType = ZallaLio.RemoteInterface.DataClasses.MessageSortType.Date;

            // Starts as null so the variable is definitely assigned after the try/catch; each
            // branch either sets it or throws.
            ZallaLio.RemoteInterface.DataClasses.MessageListing ret = null;
            try
            {
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessageList"))
                {
                    ret = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessageListing(userData.SessionStr, userData.EmailAddress, ownerEmail, 
                                                                           folder, startIndex, count, sortType, SortAscending);
                }
            }
            catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
            {
                // we get this error if the session string times out
                RefreshSession(userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                // The refresh login is UserName@Domain, as in GetMessagesSince.
                EvbeDex.ZallaLio.Remoting.RemoteMail.ThrowErrorIfNotConnected();

                using (EvbeDex.Common.IO.Logging.RemotingTracker t = new EvbeDex.Common.IO.Logging.RemotingTracker("GetMessageList"))
                {
                    ret = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.GetMessageListing(userData.SessionStr, userData.EmailAddress, ownerEmail,
                                                                           folder, startIndex, count, sortType, SortAscending);
                }
            }

            // Every returned entry has From and Subject decoded in place before the listing is
            // returned, so callers get decoded text in the same objects.
            foreach (ZallaLio.RemoteInterface.DataClasses.MessageInfo msg in ret.MessageInfoList)
                DecodeMessageInfo(msg);

            return ret;
        }
        
    }
}
