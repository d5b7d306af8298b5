using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.ActiveSync;
using EvbeDex.ActiveSync.Storage;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using SyncMLDevice = ZallaLio.RemoteInterface.DataClasses.SyncMLDevice;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// ActiveSync and SyncML devices, kept beside the user's mailbox files, their logs, the
    /// ActiveSync Ping registry and the message lists ActiveSync syncs.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// Pings the web registered, by request guid, with the time each expires.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<PingRequest, DateTime>> devicesPings = new Dictionary<string, KeyValuePair<PingRequest, DateTime>>();

        #region ActiveSync

        public void AddActiveSyncLog(string sessionStr, string emailAddress, string device, string text, int logLevel)
        {
            CheckSession(sessionStr);
            mailman.activeSyncLog.Add(string.Format("[{0}][{1}] {2}", emailAddress, device, text), (global::ZallaLio.Config.Logging.LogLevels)logLevel);
        }

        /// <summary>
        /// The stored device, or a new one for an id the user has not synced before.
        /// </summary>
        public ActiveSyncDevice GetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            CheckSession(sessionStr);
            string userPath = DevicesUserPath(domainName, userName);
            ActiveSyncDevice device = ActiveSyncDevice.Load(ActiveSyncDevice.GetFileName(userPath, deviceName));
            if (device == null)
            {
                device = new ActiveSyncDevice();
                device.DeviceId = deviceName;
            }
            device.DevicePath = userPath;
            return device;
        }

        public ActiveSyncDevice[] GetActiveSyncDevices(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            string userPath = DevicesUserPath(domainName, userName);
            return ActiveSyncDevice.GetAllDevices(userPath);
        }

        public void SetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName, ActiveSyncDevice device)
        {
            CheckSession(sessionStr);
            string userPath = DevicesUserPath(domainName, userName);
            Directory.CreateDirectory(userPath);
            string file = ActiveSyncDevice.GetFileName(userPath, deviceName);
            string tempFile = file + ".tmp";
            using (FileStream stream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                device.Save(stream);
            DataManager.CommitTempFile(tempFile, file + ".bak", file);
        }

        public void DeleteActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            CheckSession(sessionStr);
            string file = ActiveSyncDevice.GetFileName(DevicesUserPath(domainName, userName), deviceName);
            File.Delete(file);
            File.Delete(file + ".bak");
        }

        /// <summary>
        /// A device's Ping: the folders of the address to watch until the request expires.
        /// </summary>
        public void RegisterActiveSyncPingRequest(string sessionStr, PingRequest request)
        {
            CheckSession(sessionStr);
            lock (devicesPings)
                devicesPings[request.RequestGuid] = new KeyValuePair<PingRequest, DateTime>(request, DateTime.UtcNow.AddSeconds(request.ExpirationSeconds));
        }

        /// <summary>
        /// Answers the registered pings whose folders received a message since the last call. A
        /// ping is answered once and forgotten, except one watching every folder ("*"), which
        /// answers each changed folder until it expires. Expired pings are dropped.
        /// </summary>
        public List<PingResponse> GetActiveSyncPingResponses(string sessionStr)
        {
            CheckSession(sessionStr);
            Dictionary<string, List<string>> saved = PingRequest.TakeSavedFolders();
            List<PingResponse> responses = new List<PingResponse>();
            DateTime now = DateTime.UtcNow;
            lock (devicesPings)
            {
                foreach (string guid in new List<string>(devicesPings.Keys))
                {
                    PingRequest request = devicesPings[guid].Key;
                    if (devicesPings[guid].Value <= now)
                    {
                        devicesPings.Remove(guid);
                        continue;
                    }
                    List<string> folders;
                    if (!saved.TryGetValue(request.EmailAddress, out folders))
                        continue;
                    foreach (ActiveSyncFolder folder in request.Folders)
                    {
                        if (folder.Path == "*")
                        {
                            foreach (string name in folders)
                            {
                                ActiveSyncFolder changed = new ActiveSyncFolder();
                                changed.Path = name;
                                responses.Add(DevicesPingResponse(guid, request, changed));
                            }
                            break;
                        }
                        if (folders.Exists(name => DevicesFolderKey(name) == DevicesFolderKey(folder.Path)))
                        {
                            responses.Add(DevicesPingResponse(guid, request, folder));
                            devicesPings.Remove(guid);
                            break;
                        }
                    }
                }
            }
            return responses;
        }

        /// <summary>
        /// The folder's messages in uid order within the filter's time range (by arrival).
        /// lastFilteredUid is the lowest uid kept: the device drops its items below it. With no
        /// filter it is 0; when every message is older it is uint.MaxValue.
        /// </summary>
        public List<EmailMessageInfo> GetEmailMessagesForActiveSync(string sessionStr, string ownerEmail, ActiveSyncFolder folder, FilterType filterType, out uint lastFilteredUid)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(ownerEmail, folder.Path.Trim('\\', '/'));
            MailMessage[] messages;
            mailbox.LockMessageList();
            try
            {
                messages = mailbox.MessageArr.ToArray();
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            Array.Sort(messages, (x, y) => x.Uid.CompareTo(y.Uid));

            DateTime cutoff = DevicesFilterStart(filterType);
            lastFilteredUid = filterType == FilterType.All ? 0 : uint.MaxValue;
            List<EmailMessageInfo> list = new List<EmailMessageInfo>();
            foreach (MailMessage message in messages)
            {
                if (message.InternalDate < cutoff)
                    continue;
                if (list.Count == 0 && filterType != FilterType.All)
                    lastFilteredUid = message.Uid;
                EmailMessageInfo info = new EmailMessageInfo();
                info.uid = message.Uid;
                info.isSeen = message.Flags.isSeen;
                info.isFlagged = message.Flags.isFlagged;
                info.isReplied = message.Flags.isReplied;
                info.isForwarded = message.Flags.isForwarded;
                info.internalDate = message.InternalDate;
                info.subject = message.Header["subject"];
                info.from = message.Header["from"];
                info.to = message.Header["to"];
                info.cc = message.Header["cc"];
                info.replyTo = message.Header["reply-to"];
                list.Add(info);
            }
            return list;
        }

        #endregion

        #region SyncML

        public void AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel)
        {
            // No session asked: the SyncML page logs each message before (and whether or not) its device logs in.
            mailman.syncMLLog.Add(string.Format("[{0}][{1}] {2}", emailAddress, device == null ? "" : device.DeviceID, text), (global::ZallaLio.Config.Logging.LogLevels)logLevel);
        }

        /// <summary>
        /// The stored device, or a new one for an id the user has not synced before.
        /// </summary>
        public SyncMLDevice GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            CheckSession(sessionStr);
            return DevicesToRemote(new MailStore.SyncMLDevice(DevicesUserPath(domainName, userName), deviceName));
        }

        public SyncMLDevice[] GetSyncMLDevices(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            string userPath = DevicesUserPath(domainName, userName);
            List<SyncMLDevice> devices = new List<SyncMLDevice>();
            if (Directory.Exists(userPath))
            {
                foreach (MailStore.SyncMLDevice device in MailStore.SyncMLDevice.GetAllDevices(userPath))
                    devices.Add(DevicesToRemote(device));
            }
            return devices.ToArray();
        }

        public void SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device)
        {
            CheckSession(sessionStr);
            MailStore.SyncMLDevice stored = new MailStore.SyncMLDevice(DevicesUserPath(domainName, userName), deviceName);
            stored.Name = device.Name;
            stored.FriendlyName = device.FriendlyName;
            stored.Type = device.Type;
            stored.SmsAddress = device.SmsAddress;
            stored.SmsEnabled = device.SmsEnabled;
            stored.CalSyncAnchor = device.CalSyncAnchor;
            stored.ContactSyncAnchor = device.ContactSyncAnchor;
            stored.TaskSyncAnchor = device.TaskSyncAnchor;
            stored.NoteSyncAnchor = device.NoteSyncAnchor;
            stored.LastCalSyncTimeUTC = device.LastCalSyncTimeUTC;
            stored.LastContactSyncTimeUTC = device.LastContactSyncTimeUTC;
            stored.LastNoteSyncTimeUTC = device.LastNoteSyncTimeUTC;
            stored.LastTaskSyncTimeUTC = device.LastTaskSyncTimeUTC;
            stored.NextSyncFull = device.NextSyncFull;
            stored.ConflictFavorsServer = device.ConflictFavorsServer;
            stored.HaveDevInfo = device.HaveDevInfo;
            stored.CalRX = device.CalRX;
            stored.CalTX = device.CalTX;
            stored.ContactRX = device.ContactRX;
            stored.ContactTX = device.ContactTX;
            stored.NoteRX = device.NoteRX;
            stored.NoteTX = device.NoteTX;
            stored.TaskRX = device.TaskRX;
            stored.TaskTX = device.TaskTX;
            stored.ZallaLioToDeviceMap = new Dictionary<string, string>(device.ZallaLioToDeviceMap);
            stored.DeviceToZallaLioMap = new Dictionary<string, string>(device.DeviceToZallaLioMap);
            stored.ZallaLioGuidType = new Dictionary<string, GuidType>(device.ZallaLioGuidType);
            stored.ClientStoreTransmissionMap.Clear();
            foreach (KeyValuePair<string, SyncMLDevice.TransmissionPrefrences> kv in device.ClientStoreTransmissionMap)
                stored.ClientStoreTransmissionMap[kv.Key] = new MailStore.SyncMLDevice.TransmissionPrefrences { Rx = kv.Value.Rx, Tx = kv.Value.Tx };
            stored.Save();
        }

        public void DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            CheckSession(sessionStr);
            MailStore.SyncMLDevice.Delete(DevicesUserPath(domainName, userName), deviceName);
        }

        /// <summary>
        /// The user whose guid is the lookup guid of the sync address, or null. Takes no session:
        /// the guid alone names the user.
        /// </summary>
        public UserData GetUserFromSyncLookupGuid(string lookupGuid)
        {
            foreach (Domain domain in mailman.ListDomains(""))
            {
                foreach (User user in domain.ListUsers(""))
                {
                    if (string.Equals(user.Guid, lookupGuid, StringComparison.OrdinalIgnoreCase))
                        return SessionToUserData(user, domain.name);
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The user's mailbox directory, where the store keeps the user's device files.
        /// </summary>
        private static string DevicesUserPath(string domainName, string userName)
        {
            GetUser(userName + "@" + domainName);
            return GetDomain(domainName).GetUserDirectory(userName);
        }

        private static PingResponse DevicesPingResponse(string guid, PingRequest request, ActiveSyncFolder folder)
        {
            PingResponse response = request is LongtermPingRequest ? new LongtermPingResponse() : new PingResponse();
            response.PingGuid = guid;
            response.EmailAddress = request.EmailAddress;
            response.Folder = folder;
            return response;
        }

        /// <summary>
        /// Folder names compare without case, leading or trailing separators, either separator.
        /// </summary>
        private static string DevicesFolderKey(string path)
        {
            return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        }

        private static DateTime DevicesFilterStart(FilterType filterType)
        {
            DateTime now = DateTime.Now;
            switch (filterType)
            {
                case FilterType.LastDay: return now.AddDays(-1);
                case FilterType.ThreeDays: return now.AddDays(-3);
                case FilterType.OneWeek: return now.AddDays(-7);
                case FilterType.TwoWeeks: return now.AddDays(-14);
                case FilterType.OneMonth: return now.AddMonths(-1);
                case FilterType.ThreeMonths: return now.AddMonths(-3);
                case FilterType.SixMonths: return now.AddMonths(-6);
                default: return DateTime.MinValue;
            }
        }

        private static SyncMLDevice DevicesToRemote(MailStore.SyncMLDevice stored)
        {
            SyncMLDevice device = new SyncMLDevice();
            device.DeviceID = stored.DeviceID;
            device.Name = stored.Name;
            device.FriendlyName = stored.FriendlyName;
            device.Type = stored.Type;
            device.SmsAddress = stored.SmsAddress;
            device.SmsEnabled = stored.SmsEnabled;
            device.CalSyncAnchor = stored.CalSyncAnchor;
            device.ContactSyncAnchor = stored.ContactSyncAnchor;
            device.TaskSyncAnchor = stored.TaskSyncAnchor;
            device.NoteSyncAnchor = stored.NoteSyncAnchor;
            device.LastCalSyncTimeUTC = stored.LastCalSyncTimeUTC;
            device.LastContactSyncTimeUTC = stored.LastContactSyncTimeUTC;
            device.LastNoteSyncTimeUTC = stored.LastNoteSyncTimeUTC;
            device.LastTaskSyncTimeUTC = stored.LastTaskSyncTimeUTC;
            device.NextSyncFull = stored.NextSyncFull;
            device.ConflictFavorsServer = stored.ConflictFavorsServer;
            device.HaveDevInfo = stored.HaveDevInfo;
            device.CalRX = stored.CalRX;
            device.CalTX = stored.CalTX;
            device.ContactRX = stored.ContactRX;
            device.ContactTX = stored.ContactTX;
            device.NoteRX = stored.NoteRX;
            device.NoteTX = stored.NoteTX;
            device.TaskRX = stored.TaskRX;
            device.TaskTX = stored.TaskTX;
            device.ZallaLioToDeviceMap = new Dictionary<string, string>(stored.ZallaLioToDeviceMap);
            device.DeviceToZallaLioMap = new Dictionary<string, string>(stored.DeviceToZallaLioMap);
            device.ZallaLioGuidType = new Dictionary<string, GuidType>(stored.ZallaLioGuidType);
            foreach (KeyValuePair<string, MailStore.SyncMLDevice.TransmissionPrefrences> kv in stored.ClientStoreTransmissionMap)
                device.ClientStoreTransmissionMap[kv.Key] = new SyncMLDevice.TransmissionPrefrences { Rx = kv.Value.Rx, Tx = kv.Value.Tx };
            return device;
        }
    }
}
