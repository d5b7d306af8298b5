/*
 * Keeps one calendar's name, reminder state, events and shares in memory and round-trips them
 * through an XML file whose names come from MailboxCalendarPath. Load and Save both hold
 * userLockObj; share operations lock the shares table's SyncRoot instead, and Load takes that lock
 * while already holding userLockObj. Save writes the temp file first and then passes the temp,
 * backup and main paths to DataManager.CommitTempFile. Load never throws: any read or parse
 * failure ends the pass and keeps whatever was read up to that point.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Sharing;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// Manages calendar data
	/// </summary>
	[Serializable]
    public class CalendarData
    {
        /// <summary>
        /// Serializes Load and Save against each other. Direct changes to Events or ActiveReminders
        /// from outside these methods are not covered by this lock.
        /// </summary>
        private readonly object userLockObj = new object();

        /// <summary>
        /// The path of the calendarData
        /// </summary>
        public string MailboxCalendarPath = "";

        /// <summary>
        /// The name of the calendar
        /// </summary>
        public string Name = "";

        /// <summary>
        /// The last time reminders were checked for
        /// </summary>
        public DateTime LastReminderCheck;

        /// <summary>
        /// The list of configured events
        /// </summary>
        public ArrayList Events = new ArrayList();

        /// <summary>
        /// Gets active reminders
        /// </summary>
        public Hashtable ActiveReminders = new Hashtable();

        #region Configuration

        /// <summary>
        /// The suffix is appended straight onto MailboxCalendarPath without Path.Combine, so a path
        /// of "abc" gives "abc_calendarData.xml". The value is therefore a file-name prefix, not a
        /// folder.
        /// </summary>
        string EventsConfigFile
        {
            get { return MailboxCalendarPath + "_calendarData.xml"; }
        }

        string EventsConfigBackupFile
        {
            get { return MailboxCalendarPath + "_calendarData_bak.xml"; }
        }

        string EventsConfigTempFile
        {
            get { return MailboxCalendarPath + "_calendarData_temp.xml"; }
        }

        /// <summary>
        /// Loads the event calendar
        /// </summary>
        public void Load()
        {
            lock (userLockObj)
            {
                XmlTextReader reader = null;
                // Only Events and ActiveReminders are emptied here. Name, LastReminderCheck and
                // existing shares keep their current values unless the file supplies new ones.
                this.Clear();
                
                ActiveReminders.Clear();
                string nodeName = "";
                try
                {
                    reader = new XmlTextReader(this.EventsConfigFile);
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element.
                                // Element names are compared in lower case, so "Event", "EVENT"
                                // and "event" are treated the same.
                                nodeName = reader.Name.ToLower(CultureInfo.InvariantCulture);
                                switch (nodeName)
                                {
                                    case "event":
                                        this.Load_Event(reader);
                                        break;
                                    case "share":
                                        {
                                            // Shares are read from the attributes of the element
                                            // itself, so no further reads are needed. A share with
                                            // the same ID, ignoring case, replaces the one already
                                            // held.
                                            Share share = ReadShare(reader);
                                            if (share != null)
                                                AddShare(share);
                                        }
                                        break;
                                }
                                break;

                            // Text is assigned by the most recent element name. The indentation
                            // that Save writes comes back as Whitespace nodes, not Text, so it
                            // never overwrites these values. An empty element yields no Text node
                            // at all, so the field is left as it was.
                            case XmlNodeType.Text:
                                switch (nodeName.ToLower(CultureInfo.InvariantCulture))
                                {
                                    case "name":
                                        this.Name = reader.Value;
                                        break;
                                    case "lastremcheck":
                                        try
                                        {
                                            // A date that cannot be parsed is skipped, and
                                            // LastReminderCheck keeps its previous value.
                                            LastReminderCheck = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
                                        }
                                        catch { }
                                        break;
                                    case "activereminder":
                                        // The value is expected as "key;date". Text with no ';'
                                        // makes data[1] throw; the catch then skips only that
                                        // reminder. A key that itself contains ';' is split at its
                                        // first ';'.
                                        string[] data = reader.Value.Split(';');
                                        try
                                        {
                                            this.ActiveReminders[data[0]] = DateTime.Parse(data[1], CultureInfo.InvariantCulture);
                                        }
                                        catch { }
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
        /// Reads forward from the start of an event until its closing tag and keeps the text of the
        /// last child element seen. The reader ends on that closing tag, so the outer loop in Load
        /// resumes after the event.
        /// </summary>
        void Load_Event(XmlTextReader reader)
        {
            CalendarEventData evt = new CalendarEventData();
            string curElement = "";
            while (reader.Read())
            {
                // Every new CalendarEventData starts with Changed true, because the Data setter
                // sets it. The event is appended even if none of the child elements are present.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "event")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    curElement = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curElement.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "data":
                            evt.Data = reader.Value;
                            break;
                        case "uid":
                            evt.UID = reader.Value;
                            break;
                        case "nextevent":
                            // This parse and the one for LastModifiedUTC have no local catch. Bad
                            // text throws to the catch in Load, which stops the whole load, and
                            // this event is never added.
                            evt.NextEvent = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "accepted":
                            evt.Accepted = reader.Value;
                            break;
                        case "lastmodifiedutc":
                            // The value is stored as raw ticks and rebuilt as UTC, so it
                            // round-trips exactly. The other dates go through the invariant string
                            // form, which drops fractions of a second.
                            evt.LastModifiedUTC = new DateTime(long.Parse(reader.Value, CultureInfo.InvariantCulture), DateTimeKind.Utc);
                            break;
                    }
                }
            }
            if (evt != null) this.Events.Add(evt);
        }

        /// <summary>
        /// Returns null unless the reader is on a "share" element that has all three attributes,
        /// IsGroup, ID and Access, with names matched case-insensitively. An Access value that is
        /// not a SharingPermission name, compared ignoring case, also gives null. IsGroup counts as
        /// true only for "true" in any case.
        /// </summary>
        private Share ReadShare(XmlTextReader reader)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.Name.ToLower() != "share")
                return null;

            string isGroup = null;
            string id = null;
            string access = null;

            int attrCount = reader.AttributeCount;
            for (int x = 0; x < attrCount; x++)
            {
                reader.MoveToAttribute(x);
                switch (reader.Name.ToLower())
                {
                    case "isgroup":
                        isGroup = reader.Value;
                        break;
                    case "id":
                        id = reader.Value;
                        break;
                    case "access":
                        access = reader.Value;
                        break;
                }
            }

            try
            {
                if (id != null && isGroup != null && access != null)
                {
                    return new Share(id, isGroup.ToLower() == "true", (SharingPermission)Enum.Parse(typeof(SharingPermission), access, true));
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Saves the calendar data
        /// </summary>
        public void Save()
        {
            // Unlike Load, Save has no catch. Errors from writing or committing reach the caller,
            // after the finally has closed the writer.
            lock (userLockObj)
            {
                XmlTextWriter writer = null;

                //Make sure the folder exists for temp
                try { Directory.CreateDirectory(Path.GetDirectoryName(this.EventsConfigTempFile)); }
                catch { }

                try
                {
                    // Saving builds a complete new document in the temp file. The main file is
                    // only touched afterwards, through CommitTempFile. The elements are written in
                    // this order: Name, LastRemCheck, ActiveReminder entries, events, then shares.
                    writer = new XmlTextWriter(this.EventsConfigTempFile, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();
                    writer.WriteStartElement("CalendarData");
                    writer.WriteElementString("Name", this.Name);
                    writer.WriteElementString("LastRemCheck", this.LastReminderCheck.ToString(CultureInfo.InvariantCulture));
                    foreach (string key in ActiveReminders.Keys)
                    {
                        DateTime dt = (DateTime)ActiveReminders[key];
                        writer.WriteElementString("ActiveReminder", key + ";" + dt.ToString(CultureInfo.InvariantCulture));
                    }
                    Save_Events(writer);

                    // Shares returns a snapshot array taken under the table's lock, so the loop
                    // cannot be disturbed by concurrent AddShare or RemoveShare calls.
                    foreach (Share share in Shares)
                    {
                        writer.WriteStartElement("Share");
                        writer.WriteAttributeString("IsGroup", share.IsShareuserUserGroup.ToString());
                        writer.WriteAttributeString("ID", share.ID);
                        writer.WriteAttributeString("Access", share.Permission.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();

                    writer.Flush();
                    writer.Close();
                    // The writer is closed so the temp file is complete and released before it is
                    // committed. Setting it to null keeps the finally block from closing it a
                    // second time.
                    writer = null;

                    DataManager.CommitTempFile(this.EventsConfigTempFile, this.EventsConfigBackupFile, this.EventsConfigFile);
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Writes one Event element per entry, in list order, and each child element matches a case
        /// in Load_Event.
        /// </summary>
        private void Save_Events(XmlTextWriter writer)
        {
            foreach (CalendarEventData evt in Events)
            {
                writer.WriteStartElement("Event");
                if (evt.UID == null || evt.UID == "")
                    evt.UID = Guid.NewGuid().ToString("n");
                writer.WriteElementString("UID", evt.UID);
                writer.WriteElementString("Data", evt.Data);
                writer.WriteElementString("NextEvent", evt.NextEvent.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Accepted", evt.Accepted);
                writer.WriteElementString("LastModifiedUTC", evt.LastModifiedUTC.Ticks.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Clears the calendar data
        /// </summary>
        private void Clear()
        {
            this.Events.Clear();
        }
        #endregion

        /// <summary>
        /// Keyed by the share ID in lower case, so IDs that differ only in case share one slot.
        /// </summary>
        private readonly Hashtable sharesHT = new Hashtable();
        /// <summary>
        /// Adds or replaces a share in the calendar
        /// </summary>
        /// <param name="share"></param>
        public void AddShare(Share share)
        {
            lock (sharesHT.SyncRoot)
            {
                // Indexer assignment adds a new share or overwrites an existing one, so duplicates
                // replace each other and never accumulate.
                sharesHT[share.ID.ToLower()] = share;
            }
        }

        /// <summary>
        /// Removes a share by id
        /// </summary>
        /// <param name="id"></param>
        public void RemoveShare(string id)
        {
            lock (sharesHT.SyncRoot)
            {
                sharesHT.Remove(id.ToLower());
            }
        }

        /// <summary>
        /// Gets all shares
        /// </summary>
        public Share[] Shares
        {
            get
            {
                Share[] iex;
                lock (sharesHT.SyncRoot)
                {
                    // The values are copied into a new array while the lock is held. Callers can
                    // change the array without affecting the table, but the Share objects
                    // themselves are the same instances the table holds.
                    iex = new ArrayList(sharesHT.Values).ToArray(typeof(Share)) as Share[];
                }
                return iex;
            }
        }
    }
}
