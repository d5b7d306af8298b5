using System;
using System.Collections.Generic;

using EvbeDex.Common;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// This is a device being synchronized by SyncML.  It contains the xml mapping
    /// and other settings related to the SyncML process during the synchronization
    /// process.
    /// </summary>
    [System.Serializable]
    public class SyncMLDevice
    {
        #region Fields/Properties
        /// <summary>
        /// Received and sent content types for one client store.
        /// </summary>
        [Serializable]
        public class TransmissionPrefrences
        {
            public string Rx { get; set; }
            public string Tx { get; set; }
        }

        public Dictionary<string, GuidType> ZallaLioGuidType
        {
            get
            {
                return zallaLioType;
            }

            set
            {
                zallaLioType = value;
            }
        }

        public Dictionary<string, string> ZallaLioToDeviceMap
        {
            get
            {
                return zallaLioToDeviceMap;
            }

            set
            {
                zallaLioToDeviceMap = value;
            }
        }

        /// <summary>
        /// Read-only: callers change the existing dictionary's contents but cannot replace it.
        /// </summary>
        public Dictionary<string, TransmissionPrefrences> ClientStoreTransmissionMap
        {
            get
            {
                return clientStoreTransmissionMap;
            }
        }

        public Dictionary<string, string> DeviceToZallaLioMap
        {
            get
            {
                return deviceToZallaLioMap;
            }

            set
            {
                deviceToZallaLioMap = value;
            }
        }

        private string deviceId = string.Empty;
        /// <summary>
        /// Gets or sets the unique identifier of the device.
        /// </summary>
        /// <value>The device ID.</value>
        public string DeviceID
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        private string name = string.Empty;
        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// The name the user gave the device; empty shows Name.
        /// </summary>
        public string FriendlyName = string.Empty;
        private string type = string.Empty;
        /// <summary>
        /// Gets or sets the type of device - example iPhone or CellPhone
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Gets or sets the SMS address for the device
        /// </summary>
        private string smsAddress = string.Empty;
        public string SmsAddress
        {
            get { return smsAddress; }
            set { smsAddress = value; }
        }

        /// <summary>
        /// Specifies the SMS settings enabled for the device
        /// </summary>
        private bool smsEnabled = false;
        public bool SmsEnabled
        {
            get { return smsEnabled; }
            set { smsEnabled = value; }
        }

        /// <summary>
        /// Specifies the sync anchor value for the last Calendar sync with the device
        /// </summary>
        private string calSyncAnchor = string.Empty;
        /// <summary>
        /// Gets or sets the last sync value for the calendar on the device.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public string CalSyncAnchor
        {
            get { return calSyncAnchor; }
            set { calSyncAnchor = value; }
        }

        /// <summary>
        /// Specifies the sync anchor value for the last Contact sync with the device
        /// </summary>
        private string contactSyncAnchor = string.Empty;
        /// <summary>
        /// Gets or sets the last sync value for the contacts on the device.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public string ContactSyncAnchor
        {
            get { return contactSyncAnchor; }
            set { contactSyncAnchor = value; }
        }


        /// <summary>
        /// Specifies the sync anchor value for the last Task sync with the device
        /// </summary>
        private string taskSyncAnchor = string.Empty;
        /// <summary>
        /// Gets or sets the last sync value for the tasks on the device.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public string TaskSyncAnchor
        {
            get { return taskSyncAnchor; }
            set { taskSyncAnchor = value; }
        }

        /// <summary>
        /// Specifies the sync anchor value for the last Note sync with the device
        /// </summary>
        private string noteSyncAnchor = string.Empty;
        /// <summary>
        /// Gets or sets the last sync value for the notes on the device.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public string NoteSyncAnchor
        {
            get { return noteSyncAnchor; }
            set { noteSyncAnchor = value; }
        }

        /// <summary>
        /// Gets the UTC time of the last sync for any item type
        /// </summary>
        public DateTime LastSyncTimeUTC
        {
            // Newest of the four per-type sync times; stays DateTime.MinValue until some type has
            // synced.
            get
            {
                DateTime lastSync = LastCalSyncTimeUTC;
                if (LastContactSyncTimeUTC > lastSync)
                    lastSync = LastContactSyncTimeUTC;
                if (LastNoteSyncTimeUTC > lastSync)
                    lastSync = LastNoteSyncTimeUTC;
                if (LastTaskSyncTimeUTC > lastSync)
                    lastSync = LastTaskSyncTimeUTC;
                return lastSync;
            }
        }
        /// <summary>
        /// The Date\Time of the last Calendar Sync in UTC Time
        /// </summary>
        public DateTime LastCalSyncTimeUTC = DateTime.MinValue;
        /// <summary>
        /// The Date\Time of the last Contact Sync in UTC Time
        /// </summary>
        public DateTime LastContactSyncTimeUTC = DateTime.MinValue;
        /// <summary>
        /// The Date\Time of the last Note Sync in UTC Time
        /// </summary>
        public DateTime LastNoteSyncTimeUTC = DateTime.MinValue;
        /// <summary>
        /// The Date\Time of the last Task Sync in UTC Time
        /// </summary>
        public DateTime LastTaskSyncTimeUTC = DateTime.MinValue;

        /// <summary>
        /// Whether the device is enabled to next sync Full rather than Incremental
        /// </summary>
        private bool nextSyncFull = false;
        /// <summary>
        /// Gets or sets a value indicating whether the next sync should be a slow sync.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public bool NextSyncFull
        {
            get { return nextSyncFull; }
            set { nextSyncFull = value; }
        }

        // For storing the transmitted and received type
        public string CalRX = "text/x-s4j-sife";
        /// <summary>
        /// Defaults for each store type, one format string per direction.
        /// </summary>
        public string CalTX = "text/x-s4j-sife";
        public string ContactRX = "text/x-s4j-sifc";
        public string ContactTX = "text/x-s4j-sifc";
        public string NoteRX = "text/x-s4j-sifn";
        public string NoteTX = "text/x-s4j-sifn";
        public string TaskRX = "text/x-s4j-sift";
        public string TaskTX = "text/x-s4j-sift";

        // Keeps track of which store types we've given content to the client about
        private readonly Dictionary<string, TransmissionPrefrences> clientStoreTransmissionMap = new Dictionary<string, TransmissionPrefrences>();

        // Specifies whether we should use client or server information when there are conflicting changes between a client and server
        private bool conflictFavorsServer = true;
        /// <summary>
        /// Gets or sets a value indicating whether the device conflicts always favor the server's information.
        /// </summary>
        /// <remarks>This is used by OMA SyncML</remarks>
        public bool ConflictFavorsServer
        {
            get { return conflictFavorsServer; }
            set { conflictFavorsServer = value; }
        }

        // Makes it so that we know whether we got a devInf node from the client or if we need to ask the client for one
        public bool HaveDevInfo;

        // Maps ZallaLio GUIDs to Device GUIDs
        private Dictionary<string, string> zallaLioToDeviceMap = new Dictionary<string, string>();
        // Maps Device GUIDs to ZallaLio GUIDs
        private Dictionary<string, string> deviceToZallaLioMap = new Dictionary<string, string>();
        // Stores the type for an item that was mapped.
        private Dictionary<string, GuidType> zallaLioType = new Dictionary<string, GuidType>();

        #endregion
        #region Methods

        /// <summary>
        /// Adds a ZallaLio GUID to Device GUID mapping for a specified item type
        /// </summary>
        /// <param name="ZallaLioGuid">The ZallaLio GUID to be mapped</param>
        /// <param name="DeviceGuid">The Device GUID to be mapped</param>
        /// <param name="type">The type of item being mapped</param>
        public void AddMapping(string ZallaLioGuid, string DeviceGuid, GuidType type)
        {
            // The two maps are kept inverse of each other. Re-adding a ZallaLio GUID with a new
            // device GUID leaves the old device GUID's reverse entry in place.
            zallaLioToDeviceMap[ZallaLioGuid] = DeviceGuid;
            deviceToZallaLioMap[DeviceGuid] = ZallaLioGuid;
            zallaLioType[ZallaLioGuid] = type;
        }

        /// <summary>
        /// Deletes a GUID map using the ZallaLio GUID
        /// </summary>
        /// <param name="ZallaLioGuid">The ZallaLio GUID to be used for looking up and deleteing a Device GUID map entry</param>
        public void DeleteMappingBySMGuid(String ZallaLioGuid)
        {
            // Removes the forward entry, its reverse entry and the type; unknown GUIDs are
            // ignored.
            if (zallaLioToDeviceMap.ContainsKey(ZallaLioGuid))
            {
                var SyncGuid = zallaLioToDeviceMap[ZallaLioGuid];
                zallaLioToDeviceMap.Remove(ZallaLioGuid);
                if (deviceToZallaLioMap.ContainsKey(SyncGuid))
                    deviceToZallaLioMap.Remove(SyncGuid);
            }

            // Runs even when no forward mapping exists, so a stray type entry is still cleared.
            if (zallaLioType.ContainsKey(ZallaLioGuid))
                zallaLioType.Remove(ZallaLioGuid);
        }

        /// <summary>
        /// Deletes a GUID map using a device GUID
        /// </summary>
        /// <param name="DeviceGuid">The device GUID to be used for looking up and deleteing a ZallaLio GUID map entry</param>
        public void DeleteMappingByDeviceGuid(String DeviceGuid)
        {
            // Nothing is removed unless the device GUID is mapped, including the type entry.
            if (deviceToZallaLioMap.ContainsKey(DeviceGuid))
            {
                var ZallaLioGuid = deviceToZallaLioMap[DeviceGuid];
                deviceToZallaLioMap.Remove(DeviceGuid);
                if (zallaLioToDeviceMap.ContainsKey(ZallaLioGuid))
                    zallaLioToDeviceMap.Remove(ZallaLioGuid);
                if (zallaLioType.ContainsKey(ZallaLioGuid))
                    zallaLioType.Remove(ZallaLioGuid);
            }
        }

        /// <summary>
        /// Gets the SyncML Device GUID for a ZallaLio GUID
        /// </summary>
        /// <param name="ZallaLioGuid">The ZallaLio GUID</param>
        /// <returns>The SyncML Device Guid</returns>
        public string GetDeviceGuid(string ZallaLioGuid)
        {
            // Returns an empty string, never null, for an unmapped GUID.
            if (zallaLioToDeviceMap.ContainsKey(ZallaLioGuid))
                return zallaLioToDeviceMap[ZallaLioGuid];
            return string.Empty;
        }

        /// <summary>
        /// Gets the ZallaLio GUID for a SyncML Device Guid
        /// </summary>
        /// <param name="DeviceGuid">The SyncMLDevice GUID</param>
        /// <returns>The ZallaLio Guid</returns>
        public string GetZallaLioGuid(string DeviceGuid)
        {
            // Returns an empty string, never null, for an unmapped GUID.
            if (deviceToZallaLioMap.ContainsKey(DeviceGuid))
                return deviceToZallaLioMap[DeviceGuid];
            return string.Empty;
        }

        /// <summary>
        /// Lists all Device GUIDs for a specified type
        /// </summary>
        /// <param name="type">The type of item being used</param>
        /// <returns>A List of all mappings for the specified item type</returns>
        public List<string> ListGuidsByType(GuidType type)
        {
            // Returns ZallaLio GUIDs, the keys of the type map, not device GUIDs.
            List<string> list = new List<string>();
            foreach (string guid in zallaLioType.Keys)
            {
                if (zallaLioType[guid] == type)
                    list.Add(guid);
            }
            return list;
        }
        #endregion

    	public DateTime LastContactSyncTimeUtc { get { return LastContactSyncTimeUTC; } set { LastContactSyncTimeUTC = value; } }
    	public DateTime LastNoteSyncTimeUtc { get { return LastNoteSyncTimeUTC; } set { LastNoteSyncTimeUTC = value; } }
    	public DateTime LastTaskSyncTimeUtc { get { return LastTaskSyncTimeUTC; } set { LastTaskSyncTimeUTC = value; } }
    }
}
