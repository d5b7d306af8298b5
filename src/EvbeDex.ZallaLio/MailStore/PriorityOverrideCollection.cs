/*
 * Holds per-address priority overrides, with a list that keeps insertion order and a dictionary
 * keyed by each override's hash key for direct lookup. Both are changed together under one lock.
 * Load reads priorityOverrides.xml at most once per instance. Save writes a snapshot to a
 * temporary file and commits it with a backup through DataManager.CommitTempFile.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvbeDex.Events;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
    public class PriorityOverrideCollection
    {
        // Contains a list of priority overrides in the order they were added
        private List<PriorityOverride> priorityList = new List<PriorityOverride>();

        // Contains a dict by address, which is a GetHashKey of the priority override, allowing for
        // quick checking against a particular address without iterating through the entire list
        private Dictionary<string, PriorityOverride> priorityDict = new Dictionary<string, PriorityOverride>();

        // Synchronize access to the collections
        private object priorityLockObj = new object();

        // Used during loading and saving to the XML file, just to be extra safe
        private object priorityFileLockObj = new object();

        /// <summary>
        /// Set after the first Load attempt, whether the file was missing, read, or failed to
        /// parse. Every later Load call then returns without reading, even for another directory.
        /// </summary>
        private bool isLoaded = false;

        public PriorityOverrideCollection()
        {
        }

        public PriorityOverride[] PriorityOverrides
        {
            get
            {
                // Returns a new array. Adding to or removing from it does not change the
                // collection, but its elements are the same objects the collection holds.
                lock (priorityLockObj)
                    return priorityList.ToArray();
            }
        }

        public void AddPriorityOverride(PriorityOverride priorityOverride)
        {
            lock (priorityLockObj)
            {
                // An override whose key is already present is ignored without notice, so the first
                // one added wins.
                string hashKey = priorityOverride.GetHashKey();
                if (!priorityDict.ContainsKey(hashKey))
                {
                    priorityList.Add(priorityOverride);
                    priorityDict[hashKey] = priorityOverride;
                }
            }
        }

        public void UpdatePriorityOverride(PriorityOverride priorityOverride)
        {
            lock (priorityLockObj)
            {
                // Only priority and description are copied onto the stored object. Nothing happens
                // when the address has no entry.
                string hashKey = PriorityOverride.GetHashKey(priorityOverride.address);
                PriorityOverride existingOverride = null;
                if (priorityDict.TryGetValue(hashKey, out existingOverride))
                {
                    existingOverride.priority = priorityOverride.priority;
                    existingOverride.description = priorityOverride.description;
                }
            }
        }

        public PriorityOverride GetPriorityOverride(string address)
        {
            lock (priorityLockObj)
            {
                string hashKey = PriorityOverride.GetHashKey(address);
                PriorityOverride existingOverride = null;
                // Returns null when the address has no override.
                priorityDict.TryGetValue(hashKey, out existingOverride);
                return existingOverride;
            }
        }

        public void RemovePriorityOverride(string address)
        {
            lock (priorityLockObj)
            {
                string hashKey = PriorityOverride.GetHashKey(address);
                // Searches from the end and removes one list entry. Load can add two list entries
                // with the same key, while the dictionary keeps the later one; only the last of
                // them is removed here.
                for (int i = priorityList.Count - 1; i >= 0; i--)
                {
                    if (priorityList[i].GetHashKey() == hashKey)
                    {
                        priorityList.RemoveAt(i);
                        break;
                    }
                }

                priorityDict.Remove(hashKey);
            }
        }

        public void Load(string directory)
        {
            XmlTextReader reader = null;
            PriorityOverride tmpOverride = null;
            string prioritySettingsFile = Path.Combine(directory, "priorityOverrides.xml");
            // A missing file still marks the collection as loaded, so a file created later is not
            // read by this instance.
            if (!File.Exists(prioritySettingsFile))
            {   // Return early if the file doesn't exist, this is not a failure if it doesn't!
                isLoaded = true;
                return;
            }

            lock (priorityFileLockObj)
            {
                if (isLoaded)
                {   // Check again since we're in a lock
                    return;
                }

                try
                {
                    reader = new XmlTextReader(prioritySettingsFile);
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name.ToLowerInvariant())
                            {
                                case "priorityoverride":
                                    // Entries that LoadFromXml rejects are skipped. Accepted
                                    // entries go into both structures, and a repeated key replaces
                                    // the dictionary entry.
                                    if (PriorityOverride.LoadFromXml(reader, out tmpOverride))
                                    {
                                        priorityList.Add(tmpOverride);

                                        // Set the dict value only for loaded entries, unfound priority overrides should be ignored
                                        priorityDict[tmpOverride.GetHashKey()] = tmpOverride;
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (reader != null)
                        reader.Close();

                    isLoaded = true;
                }
            }
        }

        public void Save(string directory)
        {
            // Make a local copy of overrides
            PriorityOverride[] overrides = this.PriorityOverrides;

            // Start saving process
            XmlTextWriter writer = null;
            string prioritySettingsFile = Path.Combine(directory, "priorityOverrides.xml");
            string prioritySettingsTempFile = Path.Combine(directory, "priorityOverrides_tmp.xml");
            string prioritySettingsBackupFile = Path.Combine(directory, "priorityOverrides_bak.xml");
            lock (priorityFileLockObj)
            {
                try
                {
                    writer = new XmlTextWriter(prioritySettingsTempFile, System.Text.Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();
                    writer.WriteStartElement("PriorityOverrides");
                    foreach (PriorityOverride priorityOverride in overrides)
                    {
                        priorityOverride.SaveToXml(writer);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();
                    // Clearing the reference stops the finally block from closing the writer a
                    // second time. If writing throws, the writer is closed there and the exception
                    // reaches the caller.
                    writer = null;

                    DataManager.CommitTempFile(prioritySettingsTempFile, prioritySettingsBackupFile,
                        prioritySettingsFile);
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                        writer = null;
                    }
                }
            }
        }
    }
}
