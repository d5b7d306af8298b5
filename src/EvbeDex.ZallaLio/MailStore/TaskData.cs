using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.Globalization;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore.Mime;
using ZallaLio.Config.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Task list for one user, kept in an XML file that is saved through a temp file and a backup
    /// file.
    /// </summary>
    [Serializable]
    public class TaskData
    {
        [NonSerialized] object userLockObj = new object();

        /// <summary>
        /// The path to the user's task calendar directory
        /// </summary>
        public string MailboxTaskPath = "";
        /// <summary>
        /// The user's configuration data file name
        /// </summary>
        private string EventsConfigFile
        {
            // MailboxTaskPath is used as a prefix, not as a directory, so it needs a trailing
            // separator if the files should go inside a folder.
            get { return MailboxTaskPath + "_taskData.xml"; }
        }
        private string EventsConfigBackupFile
        {
            get { return MailboxTaskPath + "_taskData_bak.xml"; }
        }
        private string EventsConfigTempFile
        {
            get { return MailboxTaskPath + "_taskData_temp.xml"; }
        }

        /// <summary>
        /// The user's first and last name
        /// </summary>
        public string Name = "";
        /// <summary>The task list's ID: its name in the user's store ("" for the default list).</summary>
        public string UniqueID = "";
        /// <summary>
        /// The user's task events
        /// </summary>
        public List<TaskEventData> Events = new List<TaskEventData>();

        /// <summary>
        /// The last reminder we checked
        /// </summary>
        public DateTime LastReminderCheck = DateTime.MinValue;
        /// <summary>
        /// The reminders we've already shown
        /// </summary>
        public Hashtable ActiveReminders = new Hashtable();

        /// <summary>
        /// Whether the task list may be shared; as for calendars, every task list may.
        /// </summary>
        public bool SharingEnabled
        {
            get { return true; }
        }

        [NonSerialized]
        private ArrayList parsedEvents;

        /// <summary>
        /// The events as parsed by the last ParseAllEvents; parsed on the first read when no
        /// parse has run yet (also after the list crossed remoting).
        /// </summary>
        public ArrayList ParsedEvents
        {
            get
            {
                if (parsedEvents == null)
                    ParseAllEvents();
                return parsedEvents;
            }
        }

        /// <summary>
        /// Parses every event's iCalendar text, in the order of Events.
        /// </summary>
        public void ParseAllEvents()
        {
            ArrayList list = new ArrayList();
            foreach (TaskEventData item in Events)
                list.Add(EvbeDex.Standards.Calendaring.VCalendar.Parse(item.Data));
            parsedEvents = list;
        }
        
        /// <summary>
        /// The sharing data for this calendar
        /// </summary>
        Hashtable sharesHT = new Hashtable();

        public TaskData()
        {

        }

        /// <summary>
        /// Loads the user's data from the file system
        /// </summary>
        public void Load()
        {
            // Events and reminders are cleared before reading, but shares are not, so loading
            // twice keeps the earlier shares.
            lock (userLockObj)
            {
                Clear();
				ActiveReminders.Clear();

				string currentElement = "";
				// A missing file leaves the object empty rather than throwing.
				if (!File.Exists(EventsConfigFile))
				{
					return;
				}

				// A malformed file stops the read at the point of the error, and the error is
				// passed to the caller.
				try
				{
					using (XmlTextReader reader = new XmlTextReader(EventsConfigFile))
					{
						while (reader.Read())
						{
							// check to see if this is the start of a new element
							if (reader.NodeType == XmlNodeType.Element)
							{
								// store the name of the element for future use
								currentElement = reader.Name.ToLower(CultureInfo.InvariantCulture);

								switch (currentElement)
								{
									case "event":
										// load in this event
										Load_Event(reader);
										break;

									case "share":
										Share share = ReadShare(reader);

										if (share == null)
											continue;

										AddShare(share);
										break;

									default:
										break;
								}
							}
							else if (reader.NodeType == XmlNodeType.Text)
							{
								// get the current text value of this element of our files
								switch (currentElement.ToLower(CultureInfo.InvariantCulture))
								{
									case "name":
										Name = reader.Value;
										break;

									// A date that cannot be parsed leaves the previous
									// LastReminderCheck value.
									case "lastremcheck":
										try
										{
											LastReminderCheck = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture);
										}
										catch { }
										break;
									case "activereminder":
										// Each entry has the form "key;date". An entry with no
										// semicolon is dropped when indexing parts[1] throws.
										string[] parts = reader.Value.Split(';');
										try
										{
											ActiveReminders[parts[0]] = DateTime.Parse(parts[1], CultureInfo.InvariantCulture);
										}
										catch { }
										break;
								}
							}
						}
					}
				}
				catch
				{
					// pass on the exception so a partly read file is not taken as complete
					throw;
				}
            }
        }

        /// <summary>
        /// Loads an item from the data file
        /// </summary>
        /// <param name="reader"></param>
        private void Load_Event(XmlTextReader reader)
        {
            // Reads child text nodes until the closing Event tag. A value that cannot be parsed
            // leaves that field at its default and the rest of the event is kept.
            TaskEventData item = new TaskEventData();
            string currentElement = "";

            while (reader.Read())
            {
                // check for the end of the item element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "event")
                {
                    // all finished getting the item's data so break
                    break;
                }

                // check to see if this is the start of a new element
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // store this element for use later
                    currentElement = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // get the current text value of the element
                    switch (currentElement.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "data":
                            // Setting Data first fills DataHash. Because the hash was zero, this
                            // does not raise the version or change the modified time.
                            item.Data = reader.Value;
                            break;
                        case "uid":
                            item.UID = reader.Value;
                            break;
                        case "nextevent":
                            try { item.NextEvent = DateTime.Parse(reader.Value, CultureInfo.InvariantCulture); } catch { }
                            break;
                        case "lastmodifiedutc":
                            // Saved as Ticks but read with FromBinary, so the loaded value comes
                            // back with DateTimeKind Unspecified.
                            try { item.LastModifiedUTC = DateTime.FromBinary(long.Parse(reader.Value)); } catch { }
                            break;
                        case "dataversion":
                            try { item.DataVersion = int.Parse(reader.Value); } catch { }
                            break;
                        case "attachedmessageid":
                            item.AttachedMessageID = reader.Value;
                            break;
                        default:
                            break;
                    }
                }
            }

            // add the item
            if (item != null) { Events.Add(item); }
        }

        /// <summary>
        /// Reads a share from an XML reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>null if this is not a Share node or the share has invalid properties</returns>
        Share ReadShare(XmlTextReader reader)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.Name.ToLowerInvariant() != "share")
                return null;

            string userGroup = null;
            string id = null;
            string permission = null;

            for (int i = 0, n = reader.AttributeCount; i < n; ++i)
            {
                reader.MoveToAttribute(i);
                switch (reader.Name.ToLowerInvariant())
                {
                    case "isgroup":
                        userGroup = reader.Value;
                        break;
                    case "id":
                        id = reader.Value;
                        break;
                    case "access":
                        permission = reader.Value;
                        break;
                }
            }

            // Enum.Parse throws on an unknown permission name, and that share is then dropped.
            try
            {
                if (id != null && userGroup != null && permission != null)
                    return new Share(id, userGroup.ToLowerInvariant() == "true", (SharingPermission)Enum.Parse(typeof(SharingPermission), permission, true));
                else
                    return null;
            }
            //invalid enum value stored in "permission" variable
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the configuration data in an XML file
        /// </summary>
        public void Save()
        {
            // Writes the temp file in full and only then commits it, so a failure part-way never
            // replaces the current file.
            lock (userLockObj)
            {
                XmlTextWriter writer = null;

                try
                {
                    // Creating the directory can fail without stopping the save; any real problem
                    // then shows when the writer opens the file.
                    Directory.CreateDirectory(Path.GetDirectoryName(EventsConfigTempFile));
                }
                catch { }

                try
                {
                    writer = new XmlTextWriter(EventsConfigTempFile, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("TaskData");

                    writer.WriteElementString("Name", Name);
                    writer.WriteElementString("LastRemCheck", LastReminderCheck.ToString(CultureInfo.InvariantCulture));
					foreach (string key in ActiveReminders.Keys)
					{
						writer.WriteElementString("ActiveReminder", key + ";" + Convert.ToString(ActiveReminders[key], CultureInfo.InvariantCulture));
					}
                    Save_Events(writer);

                    foreach (Share share in Shares)
                    {
                        writer.WriteStartElement("Share");
                        writer.WriteAttributeString("IsGroup", share.IsShareuserUserGroup.ToString());
                        writer.WriteAttributeString("ID", share.ID);
                        writer.WriteAttributeString("Access", share.Permission.ToString());
                        writer.WriteEndElement();//share
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();
                    // Setting the writer to null stops the finally block from closing it a second
                    // time.
                    writer = null;

                    DataManager.CommitTempFile(EventsConfigTempFile, EventsConfigBackupFile, EventsConfigFile);
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the calendar event items in the XML file
        /// </summary>
        /// <param name="writer">The writer used for output</param>
        private void Save_Events(XmlTextWriter writer)
        {
            foreach (TaskEventData anItem in Events)
            {
                writer.WriteStartElement("Event");
                // Events without a UID get a new GUID in 32-digit "n" form, and the in-memory item
                // is changed as well.
                if (anItem.UID == null || anItem.UID == "")
                {
                    anItem.UID = Guid.NewGuid().ToString("n");
                }
                writer.WriteElementString("UID", anItem.UID);
                writer.WriteElementString("Data", anItem.Data);
                writer.WriteElementString("NextEvent", anItem.NextEvent.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("DataVersion", anItem.DataVersion.ToString());
                writer.WriteElementString("LastModifiedUTC", anItem.LastModifiedUTC.Ticks.ToString());
                if (!string.IsNullOrEmpty(anItem.AttachedMessageID))
                    writer.WriteElementString("AttachedMessageID", anItem.AttachedMessageID);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Clears the user's data
        /// </summary>
        private void Clear()
        {
            Events.Clear();
        }

        /// <summary>
        /// Adds a share
        /// </summary>
        /// <param name="share">Share to add</param>
        public void AddShare(Share share)
        {
            // Share IDs are stored lower-cased, so adding a share with the same ID in a different
            // case replaces the old one.
            lock (sharesHT.SyncRoot)
                sharesHT[share.ID.ToLowerInvariant()] = share;
        }

        /// <summary>
        /// Removes a share
        /// </summary>
        /// <param name="id">Share ID to remove</param>
        public void RemoveShare(string id)
        {
            lock (sharesHT.SyncRoot)
                sharesHT.Remove(id.ToLowerInvariant());
        }
        
        /// <summary>
        /// Shares shared to this calendar
        /// </summary>
        public Share[] Shares
        {
            get
            {
                Share[] shares;
                lock (sharesHT.SyncRoot)
                    shares = new ArrayList(sharesHT.Values).ToArray(typeof(Share)) as Share[];

                return shares;
            }
        }
    }

    [Serializable]
    public class TaskEventData
    {
        public string UID;
        private string _data = string.Empty;
        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                // The version goes up and the modified time is updated only when a previously set
                // hash changes. The first assignment just records the hash.
                int dataHash = TextHelper.HashString(value);
                if (DataHash != 0 && dataHash != DataHash)
                {
                    DataVersion++;
                    LastModifiedUTC = DateTime.UtcNow;
                }
                DataHash = dataHash;
                _data = value;
            }
        }
        public int DataHash;
        public int DataVersion;
        public DateTime NextEvent;
        public DateTime LastModifiedUTC = DateTime.UtcNow;
        /// <summary>The id of the message the task was made from (frmTask), kept with the task.</summary>
        public string AttachedMessageID;
    }
}
