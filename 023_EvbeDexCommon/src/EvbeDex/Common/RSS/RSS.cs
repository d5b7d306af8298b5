using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvbeDex.Common.RSS
{
    /// <summary>
    /// An RSS 2.0 feed read from a file (rss/channel/item). The feed's address is kept in
    /// <see cref="Url"/> but not fetched: the program makes no connection beyond this machine,
    /// so whatever puts the file in place refreshes it.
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
        /// Asks for the feed now. The feed is never fetched from its address (see the class
        /// summary), so there is nothing to start and IsUpdating stays false.
        /// </summary>
        public void UpdateNoMatterWhat()
        {
        }

        public bool IsUpdating
        {
            get { return false; }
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
