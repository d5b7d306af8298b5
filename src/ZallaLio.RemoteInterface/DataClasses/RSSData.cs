using System;
using System.Collections.Generic;
using System.Collections;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Contains data regarding all RSS feeds for a given user.
    /// </summary>
    [Serializable]
    public class RSSData
    {
        /// <summary> Stores path of the RSS.xml file </summary>
        public string RSSPath = "";

        /// <summary> Collection of all RSS Feeds </summary>
        public ArrayList Feeds = new ArrayList();

        /// <summary> Interval for how often the RSS Feeds should be updated automatically </summary>
        public int UpdateTime = 60;

        /// <summary> Listing of all folders on the users account </summary>
        public List<string> Folders = new List<string>();

        /// <summary>
        /// Private and not called here, so Feeds is only emptied from inside this class.
        /// </summary>
        private void Clear()
        {
            Feeds.Clear();
        }
    }
}
