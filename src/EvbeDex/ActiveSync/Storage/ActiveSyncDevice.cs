using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EvbeDex.Common;

namespace EvbeDex.ActiveSync.Storage
{
    /// <summary>
    /// A user's ActiveSync device and the folders it syncs, with the sync state kept between its
    /// requests: the items it holds per collection, its options and supported elements per
    /// collection, its last Sync and Ping, and its provisioning. Kept as a file in the user's
    /// mailbox directory (DevicePath), named after the device id.
    /// </summary>
    [Serializable]
    public class ActiveSyncDevice
    {
        private const string FileSuffix = "_activeSync.dat";

        public string DeviceId = "";
        public string Name = "";
        public string UserAgent = "";
        public string DevicePath = "";
        public string MirrorID = "";
        public string FolderSyncKey = "0";
        public Dictionary<string, string> DeviceSettings = new Dictionary<string, string>();
        public List<ActiveSyncFolder> Folders = new List<ActiveSyncFolder>();
        public Dictionary<string, List<SyncMetaItem>> MappedSyncItems = new Dictionary<string, List<SyncMetaItem>>();
        public Dictionary<string, SyncOptions> Options = new Dictionary<string, SyncOptions>();
        public Dictionary<string, SupportedElements> Supported = new Dictionary<string, SupportedElements>();
        public List<SyncCollection> LastSyncCollections;
        public int LastSyncWait;
        public int LastSyncWindowSize;
        public string LastSyncCommand;
        public string LastRequest;
        public List<string> PingedFolderIds = new List<string>();
        public int HeartbeatInterval;
        public PingMirrorDevice isPingMirror;
        public ProvisionInfo ProvisionInfo = new ProvisionInfo();
        public DateTime LastSyncTimeUTC;

        public ActiveSyncDevice()
        {
        }

        /// <summary>
        /// The device of that id under the mailbox directory devicePath, as last saved; a new one
        /// when createNew is set or none was saved.
        /// </summary>
        public ActiveSyncDevice(string devicePath, string deviceId, bool createNew)
        {
            DeviceId = deviceId;
            DevicePath = devicePath;
            ActiveSyncDevice saved = createNew ? null : Load(GetFileName(devicePath, deviceId));
            if (saved == null)
                return;
            Name = saved.Name;
            UserAgent = saved.UserAgent;
            MirrorID = saved.MirrorID;
            FolderSyncKey = saved.FolderSyncKey;
            DeviceSettings = saved.DeviceSettings;
            Folders = saved.Folders;
            MappedSyncItems = saved.MappedSyncItems;
            Options = saved.Options;
            Supported = saved.Supported;
            LastSyncCollections = saved.LastSyncCollections;
            LastSyncWait = saved.LastSyncWait;
            LastSyncWindowSize = saved.LastSyncWindowSize;
            LastSyncCommand = saved.LastSyncCommand;
            LastRequest = saved.LastRequest;
            PingedFolderIds = saved.PingedFolderIds;
            HeartbeatInterval = saved.HeartbeatInterval;
            isPingMirror = saved.isPingMirror;
            ProvisionInfo = saved.ProvisionInfo;
            LastSyncTimeUTC = saved.LastSyncTimeUTC;
        }

        /// <summary>
        /// Every device saved under the mailbox directory devicePath.
        /// </summary>
        public static ActiveSyncDevice[] GetAllDevices(string devicePath)
        {
            List<ActiveSyncDevice> devices = new List<ActiveSyncDevice>();
            if (Directory.Exists(devicePath))
            {
                foreach (string file in Directory.GetFiles(devicePath, "*" + FileSuffix))
                {
                    ActiveSyncDevice device = Load(file);
                    if (device == null)
                        continue;
                    device.DevicePath = devicePath;
                    devices.Add(device);
                }
            }
            return devices.ToArray();
        }

        /// <summary>
        /// The device's file: device ids name files by their hash, as the store's SyncML devices do.
        /// </summary>
        public static string GetFileName(string devicePath, string deviceId)
        {
            return Path.Combine(devicePath, TextHelper.HashString(deviceId).ToString("X") + FileSuffix);
        }

        public static ActiveSyncDevice Load(string file)
        {
            if (!File.Exists(file))
                return null;
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                return (ActiveSyncDevice)new BinaryFormatter().Deserialize(stream);
        }

        public void Save(Stream stream)
        {
            new BinaryFormatter().Serialize(stream, this);
        }
    }
}
