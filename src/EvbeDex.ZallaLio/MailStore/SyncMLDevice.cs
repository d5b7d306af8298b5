namespace EvbeDex.ZallaLio.MailStore
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using EvbeDex.LicensingEx;
    using EvbeDex.Common;
    using System.Text;
    using System.Resources;
    using System.Globalization;

    /// <summary>SyncML device info.</summary>
    public class SyncMLDevice
    {

        /// <summary>Container for the Transmission prefrences during sync.</summary>
        public class TransmissionPrefrences
        {
            /// <summary>The Schema formate used to receive this item.</summary>
            public string Rx { get; set; }

            /// <summary>The chema format used to send this item from zallalio.</summary>
            public string Tx { get; set; }
        }

        private string configPath = string.Empty;
        private string deviceId = string.Empty;
        private string deviceIdHash = string.Empty;
        private string name = string.Empty;
        private string type = string.Empty;
        private string smsAddress = string.Empty;

        private bool smsEnabled;

        /// <summary>Last cal sync time in UTC.</summary>
        public DateTime LastCalSyncTimeUTC = DateTime.MinValue;

        /// <summary>Last contact sync time in UTC.</summary>
        public DateTime LastContactSyncTimeUTC = DateTime.MinValue;

        /// <summary>Last note sync time in UTC.</summary>
        public DateTime LastNoteSyncTimeUTC = DateTime.MinValue;

        /// <summary>Last task sync time in UTC.</summary>
        public DateTime LastTaskSyncTimeUTC = DateTime.MinValue;

        private bool conflictFavorsServer = true;

        private string calSyncAnchor = string.Empty;
        private string contactSyncAnchor = string.Empty;
        private string taskSyncAnchor = string.Empty;
        private string noteSyncAnchor = string.Empty;
        private bool nextSyncFull = false;

        /// <summary>The format used to receive cal objects.</summary>
        public string CalRX = "text/x-s4j-sife";
        /// <summary>The format used to send cal objects.</summary>
        public string CalTX = "text/x-s4j-sife";

        /// <summary>The format used to receive contacts.</summary>
        public string ContactRX = "text/x-s4j-sifc";
        /// <summary>The format used to send contacts.</summary>
        public string ContactTX = "text/x-s4j-sifc";

        /// <summary>The format used to receive notes.</summary>
        public string NoteRX = "text/x-s4j-sifn";
        /// <summary>The format used to send notes.</summary>
        public string NoteTX = "text/x-s4j-sifn";

        /// <summary>The format used to receive tasks.</summary>
        public string TaskRX = "text/x-s4j-sift";
        /// <summary>The format used to send tasks.</summary>
        public string TaskTX = "text/x-s4j-sift";

        /// <summary>Has the device info been sent from the client?</summary>
        public bool HaveDevInfo = false;

        private Dictionary<string, TransmissionPrefrences> clientStoreTransmissionMap = new Dictionary<string, TransmissionPrefrences>();

        private Dictionary<string, string> zallaLioToDeviceMap = new Dictionary<string, string>();

        private Dictionary<string, string> deviceToZallaLioMap = new Dictionary<string, string>();

        /// <summary>ZallaLio Guid type.</summary>
        public Dictionary<string, GuidType> ZallaLioGuidType
        {
            get { return zallaLioType; }
            set { zallaLioType = value; }
        }
        private Dictionary<string, GuidType> zallaLioType = new Dictionary<string, GuidType>();
        /// <summary>List of maps ZallaLio has added for each data type.</summary>
        public Dictionary<string, string> ZallaLioToDeviceMap
        {
            get { return zallaLioToDeviceMap; }
            set { zallaLioToDeviceMap = value; }
        }

        /// <summary>The Rx and Tx prefrences for each content type.</summary>
        public Dictionary<string, TransmissionPrefrences> ClientStoreTransmissionMap
        {
            get { return clientStoreTransmissionMap; }
            set { clientStoreTransmissionMap = value; }
        }

        /// <summary>List of maps that the device has added for each data type.</summary>
        public Dictionary<string, string> DeviceToZallaLioMap
        {
            get { return deviceToZallaLioMap; }
            set { deviceToZallaLioMap = value; }
        }

        /// <summary>Add a mapping between a server and device id.</summary>
        /// <param name="ZallaLioGuid">The server guid.</param>
        /// <param name="DeviceGuid">The device guid.</param>
        /// <param name="type">The type of item.</param>
        public void AddMapping(string ZallaLioGuid, string DeviceGuid, GuidType type)
        {
            // All three maps are written together so lookups both ways stay matched; a device guid
            // reused for a new server guid overwrites the old reverse entry but leaves the old
            // forward entry.
            zallaLioToDeviceMap[ZallaLioGuid] = DeviceGuid;
            deviceToZallaLioMap[DeviceGuid] = ZallaLioGuid;
            zallaLioType[ZallaLioGuid] = type;
        }

        /// <summary>Remove a mapping between a server and mobile item.</summary>
        /// <param name="ZallaLioGuid">The server guid.</param>
        public void DeleteMappingBySMGuid(string ZallaLioGuid)
        {
            // The reverse entry is only removed through the forward link, and the type entry is
            // removed either way.
            if (zallaLioToDeviceMap.ContainsKey(ZallaLioGuid))
            {
                string deviceGuid = zallaLioToDeviceMap[ZallaLioGuid];
                zallaLioToDeviceMap.Remove(ZallaLioGuid);
                if (deviceToZallaLioMap.ContainsKey(deviceGuid))
                {
                    deviceToZallaLioMap.Remove(deviceGuid);
                }
            }

            if(zallaLioType.ContainsKey(ZallaLioGuid))
            {
                zallaLioType.Remove(ZallaLioGuid);
            }
        }

        /// <summary>Remove a mapping between a server and mobile item.</summary>
        /// <param name="DeviceGuid">The mobile guid.</param>
        public void DeleteMappingByDeviceGuid(string DeviceGuid)
        {
            if (deviceToZallaLioMap.ContainsKey(DeviceGuid))
            {
                string ServerGuid = deviceToZallaLioMap[DeviceGuid];
                deviceToZallaLioMap.Remove(DeviceGuid);
                if (zallaLioToDeviceMap.ContainsKey(ServerGuid))
                {
                    zallaLioToDeviceMap.Remove(ServerGuid);
                }

                if (zallaLioType.ContainsKey(ServerGuid))
                {
                    zallaLioType.Remove(ServerGuid);
                }
            }
        }

        /// <summary>
        /// Gets the device side guid that represents the ZallaLio guid that was passed in.
        /// </summary>
        /// <param name="ZallaLioGuid">The ZallaLio side guid.</param>
        /// <returns>The device side guid.</returns>
        public string GetDeviceGuid(string ZallaLioGuid)
        {
            if (zallaLioToDeviceMap.ContainsKey(ZallaLioGuid))
            {
                return zallaLioToDeviceMap[ZallaLioGuid];
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the ZallaLio side guid that represents the device guid that was passed in.
        /// </summary>
        /// <param name="DeviceGuid">The device side guid.</param>
        /// <returns>The ZallaLio side guid.</returns>
        public string GetZallaLioGuid(string DeviceGuid)
        {
            if (deviceToZallaLioMap.ContainsKey(DeviceGuid))
            {
                return deviceToZallaLioMap[DeviceGuid];
            }
            return string.Empty;
        }

        /// <summary>The ID of the device.</summary>
        public string DeviceID { get { return this.deviceId; } }

        /// <summary>The friendly name of the device.</summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>The name the user gave the device; empty shows Name.</summary>
        public string FriendlyName = string.Empty;

        /// <summary>The last cal anchor.</summary>
        public string CalSyncAnchor
        {
            get { return calSyncAnchor; }
            set { calSyncAnchor = value; }
        }

        /// <summary>The last contact anchor.</summary>
        public string ContactSyncAnchor
        {
            get { return contactSyncAnchor; }
            set { contactSyncAnchor = value; }
        }

        /// <summary>The last task anchor.</summary>
        public string TaskSyncAnchor
        {
            get { return taskSyncAnchor; }
            set { taskSyncAnchor = value; }
        }

        /// <summary>The last notes anchor.</summary>
        public string NoteSyncAnchor
        {
            get { return noteSyncAnchor; }
            set { noteSyncAnchor = value; }
        }

        /// <summary>The device type.</summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

		/// <summary>The number for sms alerts on this device.</summary>
        public string SmsAddress
        {
            get { return smsAddress; }
            set { smsAddress = value; }
        }

		/// <summary>Gets or sets status of sms enabled.</summary>
        public bool SmsEnabled
        {
            get { return smsEnabled; }
            set { smsEnabled = value; }
        }

        /// <summary>Do we need to sync the entire database the next time we sync.</summary>
        public bool NextSyncFull
        {
            get { return nextSyncFull; }
            set { nextSyncFull = value; }
        }

        /// <summary>The config file we save in.</summary>
        private string ConfigFile
        {
            get { return Path.Combine(configPath, deviceIdHash + "_syncML.xml"); }
        }

        /// <summary>The backup config file we save in.</summary>
        private string ConfigBackupFile
        {
            get { return Path.Combine(configPath, deviceIdHash + "_syncML_bak.xml"); }
        }

        /// <summary>The temporary config file we save in.</summary>
        private string ConfigTempFile
        {
            get { return Path.Combine(configPath, deviceIdHash + "_syncML_temp.xml"); }
        }

		/// <summary>Whether sync conflicts are resolved in favor of the server.</summary>
		public bool ConflictFavorsServer
		{
			get { return conflictFavorsServer; }
			set { conflictFavorsServer = value; }
		}

		/// <summary>Deletes all config files of a device.</summary>
		/// <param name="configPath">The folder holding the config files.</param>
		/// <param name="deviceId">The ID of the device.</param>
		public static void Delete(string configPath, string deviceId)
		{
			// The hash is formatted as hex so it matches the file prefix the instance constructor
			// builds; a different format would leave the old files behind.
			string deviceIdHash = TextHelper.HashString(deviceId).ToString("X");
            // Each file is deleted in its own try block, so a failure on one still lets the other
            // two be attempted, and every error is swallowed.
            try
            {
                File.Delete(Path.Combine(configPath, deviceIdHash + "_syncML.xml"));
            }
            catch { }
            try
            {
                File.Delete(Path.Combine(configPath, deviceIdHash + "_syncML_bak.xml"));
            }
            catch { }
            try
            {
                File.Delete(Path.Combine(configPath, deviceIdHash + "_syncML_temp.xml"));
            }
            catch { }
		}

        /// <summary>Gets all the syncml device for that user.</summary>
        /// <param name="userPath">The users storage path.</param>
        /// <returns>Array of user devices.</returns>
        public static SyncMLDevice[] GetAllDevices(string userPath)
        {
            // Only the main files match this pattern, so backup and temp files are never loaded as
            // devices of their own.
            string[] configFiles = Directory.GetFiles(userPath, "*_syncML.xml");
            List<SyncMLDevice> devs = new List<SyncMLDevice>();
            foreach (string configFile in configFiles)
            {
                devs.Add(new SyncMLDevice(configFile));
            }
            return devs.ToArray();
        }

        private object userLockObj = new object();

        /// <summary>Constructor only intanced through collection.</summary>
        private SyncMLDevice(string fileName)
        {
            configPath = Path.GetDirectoryName(fileName);
            // The hash is taken back from the file name, so a device loaded this way saves to the
            // same file it was read from.
            deviceIdHash = Path.GetFileName(fileName).Replace("_syncML.xml", "");
            Load();
        }

        /// <summary>Constructor for a new device.</summary>
        /// <param name="userPath">Storage path for the user.</param>
        /// <param name="deviceID">The ID of the device.</param>
        public SyncMLDevice(string userPath, string deviceID)
        {
            configPath = userPath;
            deviceId = deviceID;
            // The device id is hashed for the file name, so files are found again from the id
            // alone; two ids with the same hash would share one file.
            deviceIdHash = TextHelper.HashString(deviceId).ToString("X");

            Load();
        }

        /// <summary>Load device settings.</summary>
        public void Load()
        {
            lock (userLockObj)
            {
                // Only the transmission map is cleared; mappings, anchors and formats keep their
                // current values and file entries are laid over them.
                clientStoreTransmissionMap.Clear();

                XmlTextReader reader = null;
                string node = "";
                try
                {
                    // A missing or unreadable file is caught below, so a new device starts with
                    // the field defaults.
                    reader = new XmlTextReader(ConfigFile);
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Element names are lower-cased, so the switch matches the PascalCase
                            // names that Save writes.
                            node = reader.Name.ToLower(CultureInfo.InvariantCulture);
                            switch (node)
                            {
                                case "mapping":
                                    this.LoadMapping(reader);
                                    break;

                                case "transmissionpreference":
                                    this.LoadTransmissionMap(reader);
                                    break;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.Text)
                        {
                            // A bad value for one field is skipped here, so the rest of the file
                            // still loads.
                            try
                            {
                                switch (node)
                                {
                                    case "name": name = reader.Value; break;
                                    case "friendlyname": FriendlyName = reader.Value; break;
                                    case "deviceid": deviceId = reader.Value; break;
                                    case "type": type = reader.Value; break;
                                    case "smsaddress": smsAddress = reader.Value; break;

                                    case "calsyncanchor": calSyncAnchor = reader.Value; break;
                                    case "contactsyncanchor": contactSyncAnchor = reader.Value; break;
                                    case "tasksyncanchor": taskSyncAnchor = reader.Value; break;
                                    case "notesyncanchor": noteSyncAnchor = reader.Value; break;
                                    case "smsenabled": smsEnabled = Boolean.Parse(reader.Value); break;

                                    // The stored value is passed to FromBinary, which reads a
                                    // plain tick count as a time of unspecified kind, so the UTC
                                    // kind is not kept.
                                    case "lastcalsynctimeutc": LastCalSyncTimeUTC = DateTime.FromBinary(long.Parse(reader.Value)); break;
                                    case "lastcontactsynctimeutc": LastContactSyncTimeUTC = DateTime.FromBinary(long.Parse(reader.Value)); break;
                                    case "lastnotesynctimeutc": LastNoteSyncTimeUTC = DateTime.FromBinary(long.Parse(reader.Value)); break;
                                    case "lasttasksynctimeutc": LastTaskSyncTimeUTC = DateTime.FromBinary(long.Parse(reader.Value)); break;
                                    case "nextsyncfull": nextSyncFull = Boolean.Parse(reader.Value); break;

									case "conflictfavorsserver": conflictFavorsServer = Boolean.Parse(reader.Value); break;

									case "caltx": CalTX = reader.Value; break;
                                    case "contacttx": ContactTX = reader.Value; break;
                                    case "notetx": NoteTX = reader.Value; break;
                                    case "tasktx": TaskTX = reader.Value; break;
                                    case "havedevinfo": HaveDevInfo = Boolean.Parse(reader.Value); break;
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception)
                {
                    // Parsing error, process aborted.
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }
        }

        /// <summary>Loads the transmission prefrences from the file into the map.</summary>
        /// <param name="reader">The file specificer.</param>
        private void LoadTransmissionMap(XmlTextReader reader)
        {
            string node = string.Empty;
            string rx = string.Empty;
            string tx = string.Empty;
            string sourceRef = string.Empty;

            try
            {
                while (reader.Read())
                {
                    // The loop ends at the closing tag of this element, so the caller's loop goes
                    // on with the next sibling.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "transmissionpreference")
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                        node = reader.Name;
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        switch (node.ToLower(CultureInfo.InvariantCulture))
                        {
                            case "sourceref": sourceRef = reader.Value; break;
                            case "rx": rx = reader.Value; break;
                            case "tx": tx = reader.Value; break;
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // An entry is only added when all three values are present; a repeated SourceRef
                // makes Add throw.
                if (sourceRef.HasValue() && rx.HasValue() && tx.HasValue())
                {
                    clientStoreTransmissionMap.Add(sourceRef, new TransmissionPrefrences { Rx = rx, Tx = tx });
                }
            }
        }

        /// <summary>Loads the serve/device guid combo from the file into the dictionaries.</summary>
        /// <param name="reader">The reader positioned on the mapping element.</param>
        public void LoadMapping(XmlTextReader reader)
        {
            string node = string.Empty;
            string serverGUID = string.Empty;
            string deviceID = string.Empty;
            // A mapping without a readable MappingType keeps the enum's zero value.
            GuidType gtype = 0;
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "mapping")
                        break;
                    else if (reader.NodeType == XmlNodeType.Element)
                        node = reader.Name;
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        switch (node.ToLower(CultureInfo.InvariantCulture))
                        {
                            case "mappingfrom": serverGUID = reader.Value; break;
                            case "mappingto": deviceID = reader.Value; break;
                            case "mappingtype": gtype = (GuidType)Enum.Parse(typeof(GuidType), reader.Value); break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs in finally, so a mapping whose type fails to parse is still added with
                // whatever values were read.
                if (!string.IsNullOrEmpty(serverGUID) &&
                    !string.IsNullOrEmpty(deviceID))
                {
                    AddMapping(serverGUID, deviceID, gtype);
                }
            }
        }

        /// <summary>Save device settings.</summary>
        public void Save()
        {
            lock (userLockObj)
            {
                XmlTextWriter writer = null;

                try
                {
                    // A failure here is ignored, and opening the writer below then reports the
                    // problem.
                    Directory.CreateDirectory(Path.GetDirectoryName(ConfigTempFile));
                }
                catch { }
                try
                {
                    // The file is written to a temp path first, so a crash while writing leaves
                    // the main file as it was.
                    writer = new XmlTextWriter(ConfigTempFile, Encoding.UTF8);
                    writer.Formatting = System.Xml.Formatting.Indented;

                    writer.WriteStartDocument();

                    writer.WriteStartElement("SyncMLDevice");

                    writer.WriteElementString("DeviceID", DeviceID);
                    writer.WriteElementString("Name", Name);
                    writer.WriteElementString("FriendlyName", FriendlyName);
                    writer.WriteElementString("Type", Type);
                    writer.WriteElementString("CalSyncAnchor", CalSyncAnchor);
                    writer.WriteElementString("ContactSyncAnchor", ContactSyncAnchor);
                    writer.WriteElementString("NoteSyncAnchor", NoteSyncAnchor);
                    writer.WriteElementString("TaskSyncAnchor", TaskSyncAnchor);
                    writer.WriteElementString("SmsAddress", SmsAddress);
                    writer.WriteElementString("SmsEnabled", SmsEnabled.ToString());
                    writer.WriteElementString("NextSyncFull", NextSyncFull.ToString());

                    // Only Ticks are written, and Load reads them back with FromBinary.
                    writer.WriteElementString("LastCalSyncTimeUTC", LastCalSyncTimeUTC.Ticks.ToString());
                    writer.WriteElementString("LastContactSyncTimeUTC", LastContactSyncTimeUTC.Ticks.ToString());
                    writer.WriteElementString("LastNoteSyncTimeUTC", LastNoteSyncTimeUTC.Ticks.ToString());
                    writer.WriteElementString("LastTaskSyncTimeUTC", LastTaskSyncTimeUTC.Ticks.ToString());

                    writer.WriteElementString("CalTX", CalTX);
                    writer.WriteElementString("ContactTX", ContactTX);
                    writer.WriteElementString("NoteTX", NoteTX);
                    writer.WriteElementString("TaskTX", TaskTX);
                    writer.WriteElementString("HaveDevInfo", HaveDevInfo.ToString());

					writer.WriteElementString("ConflictFavorsServer", ConflictFavorsServer.ToString());

                    foreach (string serverGuid in zallaLioToDeviceMap.Keys)
                    {
                        writer.WriteStartElement("Mapping");
                        writer.WriteElementString("MappingFrom", serverGuid);
                        writer.WriteElementString("MappingTo", zallaLioToDeviceMap[serverGuid]);
                        // This assumes every mapped server guid also has a type entry, which
                        // AddMapping and both delete methods keep.
                        writer.WriteElementString("MappingType", zallaLioType[serverGuid].ToString());
                        writer.WriteEndElement();
                    }

                    foreach (KeyValuePair<string, TransmissionPrefrences> kv in clientStoreTransmissionMap)
                    {
                        writer.WriteStartElement("TransmissionPreference");
                        writer.WriteElementString("SourceRef", kv.Key);
                        writer.WriteElementString("Rx", kv.Value.Rx);
                        writer.WriteElementString("Tx", kv.Value.Tx);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();

                    writer.WriteEndDocument();

                    writer.Flush();
                    writer.Close();
                    // The writer is set to null so the finally block does not close it twice.
                    writer = null;

                    // The temp file replaces the config file only after the write has fully
                    // finished, keeping a backup copy.
                    DataManager.CommitTempFile(ConfigTempFile, ConfigBackupFile, ConfigFile);
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }
            }
        }
    }
}
