/*
 * Keeps an in-memory map from lowercased email address to last login time in UTC and persists it
 * as XML under the mail root. UpdateUser stamps a user with the current time, Report lists users
 * whose stamp is older than a cutoff, and the delete methods drop one address or a whole domain.
 * Save writes a sorted snapshot to a temporary file, pruning long-idle addresses that no longer
 * exist, and hands it to DataManager.CommitTempFile. Load reads that file back and, unless it
 * found a true Initialized flag, seeds every current account with the load time.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using EvbeDex.Common;
using System.IO;
using System.Globalization;
using EvbeDex.MailAgents;
using EvbeDex.ZallaLio.Branding;
using EvbeDex.ZallaLio.SystemCore;
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    public class LastLoginTime
    {
        /// <summary>
        /// Removes a user from tracking
        /// </summary>
        /// <param name="email">The user to remove</param>
        public void DeleteEmail(string email)
        {
            lock (hashlockobj)
            {
                // Trims and lowercases the address to form the key; a missing key is ignored.
                if (_userList.ContainsKey(email.Trim().ToLowerInvariant()))
                {
                    _userList.Remove(email.Trim().ToLowerInvariant());
                }
            }
        }

        /// <summary>
        /// Removes a domain from tracking
        /// </summary>
        /// <param name="domain">Name of the domain to remove</param>
        public void DeleteDomain(string domain)
        {
            lock (hashlockobj)
            {
                // Builds a new dictionary of the kept entries, since a Dictionary cannot have
                // entries removed while its keys are being enumerated.
                Dictionary<string, DateTime> _userList_old = _userList;

                _userList = new Dictionary<string, DateTime>();

                foreach (string key in _userList_old.Keys)
                {
                    // Keys are stored lowercase, so domain must be passed in lowercase to match.
                    // The leading "@" keeps domain d from also removing addresses under a longer
                    // name, such as one ending in "@xd".
                    if (!key.EndsWith("@" + domain))
                    {
                        _userList[key] = _userList_old[key];
                    }
                }
            }
        }

        private Dictionary<String, DateTime> _userList = new Dictionary<string, DateTime>();
        private bool Initialized = false;
        /// <summary>
        /// Static, so one lock guards the map of every instance; it covers each use of _userList
        /// except the file parsing in Load.
        /// </summary>
        static private object hashlockobj = new object();
        /// <summary>
        /// Static, so only one Save at a time writes the shared temporary file, across instances.
        /// </summary>
        static private object filelockobj = new object();

        /// <summary>
        /// Returns information about users who have not logged in for the given time period
        /// </summary>
        /// <param name="start">Starting time to report on</param>
        /// <returns>List of users who last logged in before the start time</returns>
        public LastLoginUser[] Report(DateTime start)
        {
            Mailman mailman = Mailman.Get();

            List<LastLoginUser> report = new List<LastLoginUser>();

            lock (hashlockobj)
            {
                foreach (string key in _userList.Keys)
                {
                    // DateTime comparison ignores Kind and the stored times are UTC, so start
                    // should be a UTC value.
                    if (_userList[key] < start)
                    {
                        report.Add(new LastLoginUser(key, _userList[key]));
                    }
                }
            }

            return report.ToArray();
        }

        /// <summary>
        /// Updates the last login time value for a user to the current time.
        /// </summary>
        /// <param name="user">The user to update</param>
        public void UpdateUser(string user)
        {
            lock (hashlockobj)
            {
                _userList[user.ToLowerInvariant()] = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Saves the last login time information to an XML data file
        /// </summary>
        public void Save()
        {
            Mailman mailman = Mailman.Get();

            lock (filelockobj)
            {
                string filename = Path.Combine(DataManager.mailRootPath, "LastLoginTimes");
                XmlTextWriter writer = new XmlTextWriter(filename + ".tmp", Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.WriteStartDocument();

                // Under the root, an Initialized flag that is always true tells Load to skip
                // seeding, followed by one LastLoginUser element per kept address.
                writer.WriteStartElement("LastLoginTimes");

                // --- Create the listing of users ---
                List<LastLoginUser> list = new List<LastLoginUser>();
                lock (hashlockobj)
                {
                    foreach (string key in _userList.Keys)
                    {
                        list.Add(new LastLoginUser(key, _userList[key]));
                    }
                }
                // Taking a snapshot lets the file be written without holding hashlockobj during
                // I/O.
                list.Sort();
                // -----------------------------------

                writer.WriteElementString("Initialized", "true");

                foreach (LastLoginUser user in list)
                {
                    try
                    {
                        TimeSpan duration = DateTime.UtcNow.Subtract(user.time);

                        // An address idle for more than 30 days whose user mailman.Exists no
                        // longer finds is removed from the map and left out of the file. For
                        // example, a 31-day-old stamp for a deleted account is dropped, while one
                        // for an existing account is kept. An exception in this check is swallowed
                        // and the entry is written.
                        if (duration.TotalDays > 30 && !mailman.Exists(user.user))
                        {
                            lock (hashlockobj)
                            {
                                _userList.Remove(user.user);
                            }

                            continue;
                        }
                    }
                    catch { }

                    writer.WriteStartElement("LastLoginUser");
                    writer.WriteAttributeString("Email", user.user);
                    // Time holds ToBinary output, which Load reverses with FromBinary; HumanTime
                    // uses the current culture's format and is not read back.
                    writer.WriteAttributeString("Time", user.time.ToBinary().ToString());
                    writer.WriteAttributeString("HumanTime", user.time.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();

                // The temporary file is complete and closed before this call, and the final name
                // matches the LastLoginTimes.xml path that Load opens.
                DataManager.CommitTempFile(filename + ".tmp", filename + "_bak.xml", filename + ".xml");
            }
        }

        /// <summary>
        /// Loads the last login time information from an XML data file
        /// </summary>
        /// <param name="mailman">Mailman instance to use when loading the data</param>
        public void Load(Mailman mailman)
        {
            try
            {
                string filename = Path.Combine(DataManager.mailRootPath, "LastLoginTimes.xml");
                XmlTextReader reader = new XmlTextReader(filename);
                // A null resolver stops the reader from fetching external DTDs or entities
                // referenced by the file.
                reader.XmlResolver = null;
                string current_name = "";
                while (reader.Read())
                {
                    // Each node is parsed under its own catch, so a bad attribute or flag skips
                    // only that node; the outer catch covers a missing or unreadable file, which
                    // leaves Initialized false.
                    try
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            current_name = reader.Name.ToLower(CultureInfo.InvariantCulture);
                            if (reader.Name.ToLowerInvariant() == "lastloginuser")
                            {
                                string email = reader.GetAttribute("Email");
                                string time = reader.GetAttribute("Time");
                                if (email != null && time != null)
                                {
                                    try
                                    {
                                        // A repeated Email overwrites the earlier entry, and a
                                        // Time that is not a long is skipped.
                                        _userList[email.ToLowerInvariant()] = DateTime.FromBinary(long.Parse(time));
                                    }
                                    catch { }
                                }
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.Text && current_name == "initialized")
                        {
                            this.Initialized = Boolean.Parse(reader.Value);
                        }
                    }
                    catch { }
                }
                reader.Close();
            }
            catch { }

            // Runs when no file or no true Initialized flag was read. Every account in every
            // domain without an entry gets the current time under a lowercase username@domain key,
            // so Report will not list those accounts until they stay idle past its cutoff.
            if (!Initialized)
            {
                lock (hashlockobj)
                {
                    foreach (Domain d in mailman.DomainsArr)
                    {
                        foreach (string username in d.AccountList.UserAccountList)
                        {
                            if (!_userList.ContainsKey(username.ToLowerInvariant() + "@" + d.name.ToLowerInvariant()))
                            {
                                _userList[username.ToLowerInvariant() + "@" + d.name.ToLowerInvariant()] = DateTime.UtcNow;
                            }
                        }
                    }
                }
            }
        }
    }
}
