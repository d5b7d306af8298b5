using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using EvbeDex.Common.IO.Rss;

namespace EvbeDex.Common.RSS
{
    /// <summary>
    /// An RSS 2.0 feed (rss/channel/item) kept in a file, which <see cref="UpdateNoMatterWhat"/>
    /// refreshes from its address over HTTP.
    /// </summary>
    public class RSS
    {
        private readonly string fileName;

        public RSS(string fileName, string url)
        {
            this.fileName = fileName;
            Url = url;
        }

        public string Url { get; private set; }

        /// <summary>
        /// Fetches the feed in the background; IsUpdating is true until the file is written or
        /// the fetch failed. A fetch already running is not started twice.
        /// </summary>
        public void UpdateNoMatterWhat()
        {
            lock (this)
            {
                if (IsUpdating)
                    return;
                IsUpdating = true;
            }
            new Thread(() =>
            {
                try
                {
                    FeedDownloader.Download(Url, fileName);
                }
                catch (Exception)
                {
                }
                IsUpdating = false;
            }) { IsBackground = true }.Start();
        }

        public bool IsUpdating { get; private set; }

        /// <summary>
        /// When the file was last written (local time); DateTime.MinValue before the first fetch.
        /// </summary>
        public DateTime LastUpdate
        {
            get { return File.Exists(fileName) ? File.GetLastWriteTime(fileName) : DateTime.MinValue; }
        }

        public string Title
        {
            get { return ChannelText("title"); }
        }

        public string Description
        {
            get { return ChannelText("description"); }
        }

        private string ChannelText(string name)
        {
            if (!File.Exists(fileName))
                return string.Empty;
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNode channel = doc.SelectSingleNode("/rss/channel");
            return channel == null ? string.Empty : Text(channel, name);
        }

        /// <summary>
        /// The items of the file, in file order; none when the file is missing.
        /// </summary>
        public RSSItem[] Items
        {
            get
            {
                var items = new List<RSSItem>();
                if (!File.Exists(fileName))
                    return items.ToArray();
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);
                foreach (XmlNode node in doc.SelectNodes("/rss/channel/item"))
                {
                    items.Add(new RSSItem
                    {
                        Title = Text(node, "title"),
                        Description = Text(node, "description"),
                        Link = Text(node, "link"),
                        DateString = Text(node, "pubDate")
                    });
                    RSSItem item = items[items.Count - 1];
                    item.UID = TextHelper.HashString(item.Title + item.Description + item.DateString).ToString();
                }
                return items.ToArray();
            }
        }

        /// <summary>
        /// Whether the feed can be shown in the folder list: its file is there and reads as XML.
        /// </summary>
        public bool SafeForLeftBar
        {
            get
            {
                if (!File.Exists(fileName))
                    return false;
                try
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fileName);
                    return true;
                }
                catch (XmlException)
                {
                    return false;
                }
            }
        }

        private static string Text(XmlNode item, string name)
        {
            XmlNode node = item.SelectSingleNode(name);
            return node == null ? string.Empty : node.InnerText.Trim();
        }
    }
}
