using System;

namespace EvbeDex.Common.RSS
{
    /// <summary>
    /// One item of an <see cref="RSS"/> feed.
    /// </summary>
    [Serializable]
    public class RSSItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        /// <summary>
        /// The item's pubDate as written in the feed.
        /// </summary>
        public string DateString { get; set; }
    }
}
