using System;
using System.Collections.Generic;
using System.Globalization;
using EvbeDex.ActiveSync;
using EvbeDex.ActiveSync.Storage;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Searching;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Remoting calls of device synchronization: ActiveSync devices, their Pings and the messages
    /// they sync, and SyncML devices.
    /// </summary>
    public static partial class RemoteWrapper
    {
        #region ActiveSync

        public static ActiveSyncDevice GetActiveSyncDevice(UserData usr, string domainName, string userName, string deviceId)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetActiveSyncDevice(sessionStr, domainName, userName, deviceId));
        }

        public static ActiveSyncDevice[] GetActiveSyncDevices(UserData usr, string domainName, string userName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetActiveSyncDevices(sessionStr, domainName, userName));
        }

        public static void SetActiveSyncDevice(UserData usr, string domainName, string userName, string deviceId, ActiveSyncDevice device)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetActiveSyncDevice(sessionStr, domainName, userName, deviceId, device));
        }

        public static void DeleteActiveSyncDevice(UserData usr, string domainName, string userName, string deviceId)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteActiveSyncDevice(sessionStr, domainName, userName, deviceId));
        }

        public static void AddActiveSyncLog(UserData usr, string emailAddress, string device, string text, int logLevel)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddActiveSyncLog(sessionStr, emailAddress, device, text, logLevel));
        }

        public static bool IsUserEnabledForActiveSync(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.IsUserEnabledForActiveSync(sessionStr, email));
        }

        public static void RegisterActiveSyncPingRequest(UserData usr, PingRequest request)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RegisterActiveSyncPingRequest(sessionStr, request));
        }

        public static void DeRegisterActiveSyncPingRequest(UserData usr, string requestGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeRegisterActiveSyncPingRequest(sessionStr, requestGuid));
        }

        public static List<PingResponse> GetActiveSyncPingResponses(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetActiveSyncPingResponses(sessionStr));
        }

        /// <summary>
        /// The folder's messages within the filter's time range; lastFilteredUid is the lowest uid
        /// kept.
        /// </summary>
        public static List<EmailMessageInfo> GetEmailMessagesForActiveSync(UserData usr, string ownerEmail, ActiveSyncFolder folder, FilterType filterType, out uint lastFilteredUid)
        {
            uint lastUid = 0;
            List<EmailMessageInfo> messages = SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEmailMessagesForActiveSync(sessionStr, ownerEmail, folder, filterType, out lastUid));
            lastFilteredUid = lastUid;
            return messages;
        }

        /// <summary>
        /// The messages of a folder that match an ActiveSync search: its free text and its window
        /// of arrival dates, as the service's search arguments (SINCE, BEFORE, TEXT; ALL without
        /// any); only the startIndex to endIndex slice comes back, with the count of all matches.
        /// </summary>
        public static MessageInfoContainer ActiveSyncSearch(UserData usr, string email, string folder, EmailSearchQuery query, int startIndex, int endIndex)
        {
            List<string> arguments = new List<string>();
            if (query.MessagesSince != DateTime.MinValue)
            {
                arguments.Add("SINCE");
                arguments.Add(query.MessagesSince.ToString(CultureInfo.InvariantCulture));
            }
            if (query.MessagesBefore != DateTime.MaxValue)
            {
                arguments.Add("BEFORE");
                arguments.Add(query.MessagesBefore.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(query.Query))
            {
                arguments.Add("TEXT");
                arguments.Add(query.Query);
            }
            if (arguments.Count == 0)
                arguments.Add("ALL");

            int totalCount = 0;
            MessageInfo[] found = SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SearchMailbox(sessionStr, email, folder, arguments.ToArray(), startIndex, endIndex, ref totalCount));
            return new MessageInfoContainer { contents = found, totalCount = totalCount };
        }

        #endregion

        #region SyncML

        public static SyncMLDevice GetSyncMLDevice(UserData usr, string domainName, string userName, string deviceId)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSyncMLDevice(sessionStr, domainName, userName, deviceId));
        }

        public static SyncMLDevice[] GetSyncMLDevices(UserData usr, string domainName, string userName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSyncMLDevices(sessionStr, domainName, userName));
        }

        public static void SetSyncMLDevice(UserData usr, string domainName, string userName, string deviceId, SyncMLDevice device)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetSyncMLDevice(sessionStr, domainName, userName, deviceId, device));
        }

        public static void DeleteSyncMLDevice(UserData usr, string domainName, string userName, string deviceId)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteSyncMLDevice(sessionStr, domainName, userName, deviceId));
        }

        public static void AddSyncMLLog(UserData usr, string emailAddress, SyncMLDevice device, string text, int logLevel)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddSyncMLLog(sessionStr, emailAddress, device, text, logLevel));
        }

        #endregion
    }
}
