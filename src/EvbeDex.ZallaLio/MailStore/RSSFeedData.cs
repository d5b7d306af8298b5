/*
 * RSSFeedData is a plain record for one feed. RSSData reads and writes the user's feeds, feed
 * folders and refresh interval as XML in RSSPath, which must be set before Load or Save is called.
 * Load streams the file and hands each feed element to Load_Feed. Save writes everything to a temp
 * file and then passes the temp, backup and target paths to DataManager.CommitTempFile. Both take
 * the same per-instance lock.
 */
namespace EvbeDex.ZallaLio.MailStore
{
	using System;
    using System.IO;
    using System.Xml;
	using System.Collections;
	using System.Collections.Generic;
	using EvbeDex.Common;
	using EvbeDex.LicensingEx;
    using System.Text;
    using System.Globalization;

	/// <summary>Holds a single RSS feed.</summary>
	[Serializable]
	public class RSSFeedData
	{
		/// <summary>The uid of the feed.</summary>
		public string UID;

		/// <summary>The name of the feed.</summary>
		public string Name;

		/// <summary>The last time the feed was refreshed.</summary>
		public string LastRefreshed;

		/// <summary>The data of the feed.</summary>
		public string Data;

        /// <summary>The folder the feed belongs to.</summary>
        public string Folder = "";
	}

	/// <summary>Holds the RSS feeds and feed folders of a user.</summary>
	[Serializable]
	public class RSSData
	{
		private string RSSConfigFile
		{
			get { return Path.Combine(this.RSSPath, "RSSData.xml"); }
		}

		private string RSSConfigBackupFile
		{
			get { return Path.Combine(this.RSSPath, "RSSData_bak.xml"); }
		}

		private string RSSConfigTempFile
		{
			get { return Path.Combine(this.RSSPath, "RSSData_temp.xml"); }
		}
        /// <summary>
        /// Serializes Load and Save on this instance only; separate RSSData objects for the same
        /// path do not share it.
        /// </summary>
        private object userLockObj = new object();

        /// <summary>The path where all the rss feeds are stored.</summary>
		public string RSSPath = "";

		/// <summary>Array list of individual rss feeds.</summary>
		public ArrayList Feeds = new ArrayList();

		/// <summary>How often in minutes to refresh rss feeds.</summary>
		public int UpdateTime = 60;

		/// <summary>List of RSS Folders.</summary>
        public List<string> Folders = new List<string>();

		/// <summary>Contructor.</summary>
		public RSSData() { }

		/// <summary>Populates this object by reading the RSS feeds file.</summary>
		public void Load()
		{
            lock (userLockObj)
            {
                // Only Feeds is emptied, so Folders and UpdateTime keep their current values until
                // the file overrides them.
                this.Clear();

                // Holds the lowercased name of the latest element, so that the text node that
                // follows can be routed. For example, <updatetime>30</updatetime> sets node to
                // "updatetime" and the text "30" is then parsed.
                string node = "";

                // With no file, the object is left with no feeds and its existing folders and
                // interval.
                if (!File.Exists(this.RSSConfigFile))
                    return;

                // Any read or parse error is swallowed, so whatever was read before the error
                // stays loaded.
                try
                {
                    using (XmlTextReader reader = new XmlTextReader(this.RSSConfigFile))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                node = reader.Name.ToLower(CultureInfo.InvariantCulture);

                                switch (node)
                                {
                                    case "feed":
                                        this.Load_Feed(reader);
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.Text)
                            {
                                switch (node)
                                {
                                    case "updatetime":
                                        // If the text is not a valid integer, TryParse sets
                                        // UpdateTime to 0 rather than leaving the previous value.
                                        int.TryParse(reader.Value, out this.UpdateTime);
                                        break;

                                    // Folder text inside a feed is consumed by Load_Feed, so only
                                    // top-level folder entries reach this point. The check here is
                                    // case-sensitive, unlike the one in Load_Feed.
                                    case "folder":
                                        if (!Folders.Contains(reader.Value))
                                            Folders.Add(reader.Value);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
		}

		private void Load_Feed(XmlTextReader reader)
		{
            RSSFeedData feed = new RSSFeedData();
			string node = "";

			while (reader.Read())
			{
				// Reading stops at the closing feed tag, so Load carries on with the elements that
				// come after this feed.
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "feed")
					break;
				else if (reader.NodeType == XmlNodeType.Element)
					node = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (node.ToLower(CultureInfo.InvariantCulture))
					{
						case "data": feed.Data = reader.Value; break;
						case "folder": feed.Folder = reader.Value; break;
						case "uid": feed.UID = reader.Value; break;
						case "name":
							feed.Name = reader.Value;
                            // A name containing backslashes is split at the last one. For example,
                            // "News\Tech\Daily" becomes Folder "News\Tech" and Name "Daily". That
                            // folder is added to Folders unless a case-insensitive match already
                            // exists.
                            if (feed.Name.Contains("\\"))
                            {
                                int slash = feed.Name.LastIndexOf('\\');
                                feed.Folder = feed.Name.Substring(0, slash);
                                feed.Name = feed.Name.Substring(slash + 1);

                                bool addFolder = true;
                                foreach (string folderName in Folders)
                                {
                                    if (String.Compare(folderName, feed.Folder, true, CultureInfo.InvariantCulture) == 0)
                                    {
                                        addFolder = false;
                                        break;
                                    }
                                }
                                if (addFolder)
                                    Folders.Add(feed.Folder);
                            }
                            break;

						case "lastrefreshed": feed.LastRefreshed = reader.Value; break;
					}
				}
			}

			if (feed != null)
				this.Feeds.Add(feed);
		}

		/// <summary>Save the RSS feeds to the RSS feeds file.</summary>
		public void Save()
		{
            lock (userLockObj)
            {
                XmlTextWriter writer = null;

                try
                {
                    // Failures here are ignored; if the directory is really missing, creating the
                    // writer throws instead.
                    Directory.CreateDirectory(Path.GetDirectoryName(RSSConfigTempFile));
                }
                catch
                {
                }

                try
                {
                    // Writing goes to the temp file first, so a failure partway through never
                    // writes into RSSData.xml directly.
                    writer = new XmlTextWriter(RSSConfigTempFile, Encoding.UTF8);
                    writer.Formatting = System.Xml.Formatting.Indented;

                    writer.WriteStartDocument();

                    writer.WriteStartElement("RSSData");

                    writer.WriteElementString("updatetime", UpdateTime.ToString());

                    foreach (string folder in Folders)
                    {
                        writer.WriteElementString("Folder", folder);
                    }

                    Save_Feeds(writer);

                    writer.WriteEndElement();

                    writer.WriteEndDocument();

                    writer.Flush();
                    // The writer is closed and set to null before the commit, which releases the
                    // temp file and stops the finally block from closing it a second time.
                    writer.Close();
                    writer = null;

                    DataManager.CommitTempFile(RSSConfigTempFile, RSSConfigBackupFile, RSSConfigFile);
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }
            }
		}

		private void Save_Feeds(XmlTextWriter writer)
		{
			foreach(RSSFeedData feed in this.Feeds)
			{
				writer.WriteStartElement("Feed");

                // A feed without a UID gets a new GUID in "n" format, 32 hex digits with no
                // hyphens. It is stored on the feed itself, so the UID stays the same on later
                // saves.
                if (feed.UID == null || feed.UID == "")
                    feed.UID = Guid.NewGuid().ToString("n");

				writer.WriteElementString("UID", feed.UID);
				writer.WriteElementString("Data", feed.Data);
				writer.WriteElementString("Name", feed.Name);
                writer.WriteElementString("Folder", feed.Folder);
				writer.WriteElementString("LastRefreshed", feed.LastRefreshed);

				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Folders is left untouched, which is why Load dedupes folder names instead of starting
		/// from an empty list.
		/// </summary>
		private void Clear()
		{
			this.Feeds.Clear();
		}


	}
}
