/*
 * Keeps a list of calendar lookup entries and reads and writes it as calendarLookup.xml inside the
 * ConfigPath folder. Load appends each Calendar element as a CalendarLookupData, and Save writes
 * the list to a temp file and then hands the temp, backup and main paths to
 * DataManager.CommitTempFile. Both methods hold userLockObj. Load swallows every error, while Save
 * lets errors reach the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Globalization;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
    /// <summary>
    /// Manages calendar lookup data
    /// </summary>
    [Serializable]
    public class CalendarLookup
    {
        /// <summary>
        /// Serializes Load and Save. The public Lookup list can still be changed outside them
        /// without this lock.
        /// </summary>
        private readonly object userLockObj = new object();

        /// <summary>
        /// The path of the config files
        /// </summary>
        public string ConfigPath = "";

        /// <summary>
        /// The list of calendar lookup entries
        /// </summary>
        public ArrayList Lookup = new ArrayList();

        #region Configuration

        string ConfigFile
        {
            // Path.Combine treats ConfigPath as a folder, so the three files sit side by side
            // inside it.
            get { return Path.Combine(ConfigPath, "calendarLookup.xml"); }
        }

        string ConfigBackupFile
        {
            get { return Path.Combine(ConfigPath, "calendarLookup_bak.xml"); }
        }

        string ConfigTempFile
        {
            get { return Path.Combine(ConfigPath, "calendarLookup_temp.xml"); }
        }

        /// <summary>
        /// Loads the lookup information
        /// </summary>
        public void Load()
        {
            lock (userLockObj)
            {
                // Lookup is not cleared before reading, so each call appends the file's entries to
                // whatever the list already holds. A missing or broken file is ignored, and the
                // list keeps the entries added before the failure.
                XmlTextReader reader = null;
                string nodeName = "";
                try
                {
                    reader = new XmlTextReader(this.ConfigFile);
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element.
                                nodeName = reader.Name.ToLower(CultureInfo.InvariantCulture);
                                switch (nodeName)
                                {
                                    // Only Calendar elements matter; the root and any other
                                    // elements are passed over.
                                    case "calendar":
                                        this.Load_Calendar(reader);
                                        break;

                                }
                                break;

                        }
                    }
                }
                catch { }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }
        }

        /// <summary>
        /// Reads children until the closing Calendar tag and leaves the reader on that tag, so Load
        /// continues with the next sibling.
        /// </summary>
        void Load_Calendar(XmlTextReader reader)
        {
            CalendarLookupData lookup = new CalendarLookupData();
            string curElement = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "calendar")
                    break;

                // Each Text node goes to the most recently opened child element. Whitespace
                // between elements is a separate node type and is ignored. An empty element gives
                // no Text node, so that field keeps its default.
                if (reader.NodeType == XmlNodeType.Element)
                    curElement = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curElement.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "guid":
                            lookup.guid = reader.Value;
                            break;
                        case "username":
                            lookup.userName = reader.Value;
                            break;
                        case "password":
                            lookup.password = reader.Value;
                            break;
                        case "calendarname":
                            lookup.calendarName = reader.Value;
                            break;
                        case "shareowner":
                            lookup.shareOwner = reader.Value;
                            break;
                        case "type":
                            lookup.type = reader.Value;
                            break;
                        case "lastaccessed":
                            // An unparsable date leaves lastAccessed at its default, and the rest
                            // of the entry is still read and added.
                            try
                            {
                                lookup.lastAccessed = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            catch { }
                            break;
                    }
                }
            }
            // An entry is appended even if it had no recognized children, so an empty Calendar
            // element still produces a CalendarLookupData.
            if (lookup != null) this.Lookup.Add(lookup);
        }

        /// <summary>
        /// Saves the current lookup information
        /// </summary>
        public void Save()
        {
            lock (userLockObj)
            {
                XmlTextWriter writer = null;

                //Make sure the folder exists for temp
                try { Directory.CreateDirectory(Path.GetDirectoryName(this.ConfigTempFile)); }
                catch { }

                try
                {
                    writer = new XmlTextWriter(this.ConfigTempFile, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();
                    writer.WriteStartElement("CalendarLookup");

                    foreach (CalendarLookupData item in this.Lookup)
                        Save_Lookup(writer, item);

                    writer.WriteEndElement();
                    writer.WriteEndDocument();

                    writer.Flush();
                    writer.Close();
                    writer = null;

                    // The writer has already been closed and set to null. The commit therefore
                    // sees a complete temp file, and the finally will not close the writer again.
                    DataManager.CommitTempFile(this.ConfigTempFile, this.ConfigBackupFile, this.ConfigFile);
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        private void Save_Lookup(XmlTextWriter writer, CalendarLookupData item)
        {
            writer.WriteStartElement("Calendar");
            // Each element name here matches a case in Load_Calendar when lower-cased. A field
            // that is null or empty is written as an empty element and therefore reads back as its
            // default.
            writer.WriteElementString("Guid", item.guid);
            writer.WriteElementString("UserName", item.userName);
            writer.WriteElementString("Password", item.password);
            writer.WriteElementString("CalendarName", item.calendarName);
            writer.WriteElementString("ShareOwner", item.shareOwner);
            writer.WriteElementString("Type", item.type);
            // The invariant culture makes this text parse back with the same culture in
            // Load_Calendar, but this form drops fractions of a second.
            writer.WriteElementString("LastAccessed", item.lastAccessed.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
        #endregion
    }
}
