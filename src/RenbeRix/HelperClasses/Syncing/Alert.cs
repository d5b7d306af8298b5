using System;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// A sync alert the device sent for one database (SyncML Alert 200-205): targetURI is the
    /// server's database, sourceURI the device's, with the device's anchors.
    /// </summary>
    [Serializable]
    public class Alert
    {
        public const int TwoWay = 200;
        public const int SlowSync = 201;
        public const int OneWayFromClient = 202;
        public const int RefreshFromClient = 203;
        public const int OneWayFromServer = 204;
        public const int RefreshFromServer = 205;
        public const int NextMessage = 222;

        public int code;
        public string targetURI = "";
        public string sourceURI = "";
        public string lastAnchor = "";
        public string nextAnchor = "";
        /// <summary>
        /// Set once the device's Sync for this store arrived, and once the server's changes for it
        /// were queued.
        /// </summary>
        public bool syncReceived;
        public bool serverChangesQueued;

        /// <summary>
        /// Whether the whole database is compared (slow sync or a refresh from the server).
        /// </summary>
        public bool IsSlowSync
        {
            get { return code == SlowSync || code == RefreshFromServer; }
        }

        /// <summary>
        /// Whether the server sends its changes to the device in this sync.
        /// </summary>
        public bool ServerSends
        {
            get { return code != OneWayFromClient && code != RefreshFromClient; }
        }

        /// <summary>
        /// Whether the server takes the device's changes in this sync.
        /// </summary>
        public bool ClientSends
        {
            get { return code != OneWayFromServer && code != RefreshFromServer; }
        }
    }
}
