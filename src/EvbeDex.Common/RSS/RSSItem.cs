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

        /// <summary>
        /// The hash of title, description and date: the item's id in links.
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// Set by the page that lists the items: read before, and where a double click leads.
        /// </summary>
        public bool read { get; set; }

        public string DblClickLink { get; set; }

        public bool IsNew
        {
            get { return !read; }
        }
    }
}
