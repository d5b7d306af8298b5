using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Contains information about a specific RSS feed
    /// </summary>
    [Serializable]
    public class RSSFeedData
    {
        /// <summary> Unique ID for the RSS Feed </summary>
        public string UID;

        /// <summary> Name of the RSS feed </summary>
        public string Name;

        /// <summary> The folder where items are stored </summary>
        public string Folder;

        /// <summary> Date when the items were last refreshed </summary>
        public string LastRefreshed;

        /// <summary> XMl data of the items </summary>
        public string Data;
    }
}
