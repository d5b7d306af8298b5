/*
 * Keeps an in-memory set of lowercase mailbox addresses that have ActiveSync enabled, and persists
 * that set to an XML file under the mail root. The constructor loads the file. Callers then change
 * the set in memory and must call Save to write it back. Each public method locks the instance, so
 * calls from different threads don't interleave. Save writes a temp file and passes it to
 * DataManager.CommitTempFile along with the backup and live paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Handles individual user settings for ActiveSync, tracking which mailboxes have it enabled
    /// </summary>
    public class ActiveSyncUserManager
    {
        /// <summary>
        /// Keys are lowercased addresses and the value is always true, so only a key's presence
        /// marks a mailbox as enabled.
        /// </summary>
        Dictionary<string, bool> EnabledEmails = new Dictionary<string, bool>();

        public ActiveSyncUserManager()
        {
            Load();
        }

        private string ConfigFile
        {
            get { return System.IO.Path.Combine(DataManager.mailRootPath, "activeSyncMailboxes.xml"); }
        }

        private string ConfigBackupFile
        {
            get { return System.IO.Path.Combine(DataManager.mailRootPath, "activeSyncMailboxes_bak.xml"); }
        }

        private string ConfigTempFile
        {
            get { return System.IO.Path.Combine(DataManager.mailRootPath, "activeSyncMailboxes_temp.xml"); }
        }

        public void EnableUser(string email)
        {
            lock(this)
                EnabledEmails[email.ToLowerInvariant()] = true;
        }

        public void DisableUser(string email)
        {
            lock(this)
                if (EnabledEmails.ContainsKey(email.ToLowerInvariant()))
                    EnabledEmails.Remove(email.ToLowerInvariant());
        }

        public List<string> GetActiveSyncMailboxes()
        {
            List<string> retVal;
            lock (this)
                retVal = EnabledEmails.Keys.ToList().Clone();

            return retVal;
        }

        public bool UserEnabled(string email)
        {
            bool retVal;
            lock (this)
                retVal = EnabledEmails.ContainsKey(email.ToLowerInvariant());

            return retVal;
        }

        public int EnabledUsers()
        {
            int retVal;
            lock (this)
                retVal = EnabledEmails.Count;

            return retVal;
        }

        public void Clear()
        {
            lock (this)
                EnabledEmails.Clear();
        }

        public void Save()
        {
            lock (this)
            {
                try
                {
                    // With nothing enabled, the live and backup files are deleted rather than
                    // written empty, so the next Load finds no file and starts with an empty set.
                    if (EnabledEmails.Count == 0)
                    {
                        if (System.IO.File.Exists(ConfigFile))
                            System.IO.File.Delete(ConfigFile);
                        if (System.IO.File.Exists(ConfigBackupFile))
                            System.IO.File.Delete(ConfigBackupFile);
                        return;
                    }

                    using (System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(ConfigTempFile, System.Text.Encoding.UTF8))
                    {
                        xtw.Formatting = System.Xml.Formatting.Indented;
                        xtw.WriteStartDocument();
                        xtw.WriteStartElement("ActiveSyncMailboxes");
                        foreach (string mailbox in EnabledEmails.Keys)
                            xtw.WriteElementString("Mailbox", mailbox);

                        xtw.WriteEndElement();
                        xtw.WriteEndDocument();
                        xtw.Flush();
                    }
                    // This runs only after the writer is disposed, so the temp file is complete
                    // and closed before it is committed.
                    DataManager.CommitTempFile(ConfigTempFile, ConfigBackupFile, ConfigFile);
                }
                catch { }
            }
        }

        public void Load()
        {
            lock (this)
            {
                // Clearing first means a missing file gives an empty set. A read error partway
                // keeps only the mailboxes parsed before it.
                EnabledEmails.Clear();

                if (!System.IO.File.Exists(ConfigFile))
                    return;

                string lastNode = "";
                try
                {
                    using (System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(ConfigFile))
                    {
                        // DTDs are prohibited and no resolver is set, so the file cannot pull in
                        // external entities.
                        xtr.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        xtr.XmlResolver = null;
                        while (xtr.Read())
                        {
                            if (xtr.NodeType == System.Xml.XmlNodeType.Element)
                                lastNode = xtr.Name.ToLowerInvariant();
                            else if (xtr.NodeType == System.Xml.XmlNodeType.Text)
                            {
                                switch (lastNode)
                                {
                                    case "mailbox":
                                        EnabledEmails[xtr.Value.ToLowerInvariant()] = true;
                                        break;
                                }
                            }
                        }
                    }
                }
                catch { }
            }
        }
    }
}
