using System;
using System.Web;
using System.Collections.Generic;
using ZallaLio.Config;
using System.Security.Principal;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// Holds the state of a device's sync session.
    /// </summary>
    [Serializable]
    public class SyncSession 
    {
        public bool Authenticated;
        public string DeviceName;
        public string SessionID;
        /// <summary>
        /// The MsgID of the device's latest message in this session.
        /// </summary>
        public int LastMessageID;

        /// <summary>
        /// Alerts keyed by their target URI
        /// </summary>
        Dictionary<string, Alert> _alerts;

        SyncMLDevice _deviceSettings;
        /// <summary>
        /// Hold this objects creation date
        /// </summary>
        public DateTime CurrentSyncTimeUTC = DateTime.UtcNow;
        public DateTime LastAccessed = DateTime.UtcNow;
        /// <summary>
        /// Last time it was updated.
        /// </summary>
        public DateTime LastCalSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastContactSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastNoteSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastTaskSyncTimeUTC = DateTime.MaxValue;
        /// <summary>
        /// Membership info... If it isn't set, we will prompt the user for their username/password
        /// </summary>
        public UserData MemberInfo = UserData.Empty;
        /// <summary>
        /// Holds the current number of number of changes per storebase
        /// </summary>
        public Dictionary<string, int> NumberOfChanges = new Dictionary<string, int>();
        public string Password = string.Empty;

        public List<SyncItem> pendingSyncItems = new List<SyncItem>();

        public SyncSession()
        {
            _alerts = new Dictionary<string, Alert>();
        }

        public SyncMLDevice DeviceSettings
        {
            get
            {
                // The device record is loaded lazily on first use and cached for the rest of the
                // session. It is only loaded when both MemberInfo and DeviceName are set.
                if (_deviceSettings == null)
                {
                    if (MemberInfo == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                        return null;
                    _deviceSettings = RemoteWrapper.GetSyncMLDevice(MemberInfo, MemberInfo.Domain, MemberInfo.UserName, DeviceName);
                }
                return _deviceSettings;
            }
            set
            {
                _deviceSettings = value;
            }
        }

        public void AddAlert(Alert al)
        {
            // One alert per target URI; a second alert for the same URI replaces the first.
            _alerts[al.targetURI] = al;
        }

        public void RemoveAlert(string targetURI)
        {
            if (_alerts.ContainsKey(targetURI))
                _alerts.Remove(targetURI);
        }

        public Alert GetAlert(string targetURI)
        {
            if (_alerts.ContainsKey(targetURI))
                return _alerts[targetURI];
            return null;
        }

        public List<Alert> GetAlerts()
        {
            // This returns a copy, so callers can change the list without touching the session's
            // alerts.
            List<Alert> alertsList = new List<Alert>();
            foreach (Alert val in _alerts.Values)
            {
                alertsList.Add(val as Alert);
            }
            return alertsList;
        }

    }

}
