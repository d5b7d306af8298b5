using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using EvbeDex.ZallaLio.MailStore;

namespace ZallaLio.Config
{
    /// <summary>
    /// LDAP address book configuration, kept as ldapConfig.xml in the mail root: the domains of
    /// the default group, the named groups, each a set of domains, and whether anonymous access
    /// is allowed.
    /// </summary>
    public class LdapConfig
    {
        private readonly string configPath;
        private readonly object lockObj = new object();
        private string[] defaultGroupDomains = new string[0];
        private bool anonymousAccess;
        private readonly List<LdapGroupEntry> groups = new List<LdapGroupEntry>();

        public class LdapGroupEntry
        {
            public string UniqueID = "";
            public string Name = "";
            public string Password = "";
            public string Comment = "";
            public List<string> Domains = new List<string>();
        }

        private LdapConfig(string configPath)
        {
            this.configPath = configPath;
        }

        /// <summary>
        /// Loads the configuration kept in the given directory; a missing file gives an empty one.
        /// </summary>
        public static LdapConfig GetInstance(string directory)
        {
            LdapConfig config = new LdapConfig(Path.Combine(directory, "ldapConfig.xml"));
            config.Load();
            return config;
        }

        /// <summary>
        /// The names of the domains in the default group. Setting it saves the file.
        /// </summary>
        public string[] DefaultGroupDomains
        {
            get
            {
                lock (lockObj)
                    return (string[])defaultGroupDomains.Clone();
            }
            set
            {
                lock (lockObj)
                    defaultGroupDomains = value == null ? new string[0] : (string[])value.Clone();
                Save();
            }
        }

        /// <summary>
        /// Whether clients may read the address book without logging in. Setting it saves the file.
        /// </summary>
        public bool AnonymousAccess
        {
            get { return anonymousAccess; }
            set
            {
                anonymousAccess = value;
                Save();
            }
        }

        /// <summary>
        /// Copies of the named groups.
        /// </summary>
        public LdapGroupEntry[] Groups
        {
            get
            {
                lock (lockObj)
                    return groups.ConvertAll(g => new LdapGroupEntry { UniqueID = g.UniqueID, Name = g.Name, Password = g.Password, Comment = g.Comment, Domains = new List<string>(g.Domains) }).ToArray();
            }
        }

        /// <summary>
        /// Adds the group, or replaces the group of the same unique id, and saves the file.
        /// </summary>
        public void SetGroup(LdapGroupEntry group)
        {
            lock (lockObj)
            {
                groups.RemoveAll(g => g.UniqueID == group.UniqueID);
                groups.Add(group);
            }
            Save();
        }

        /// <summary>
        /// Removes the group of that unique id and saves the file.
        /// </summary>
        public void RemoveGroup(string uniqueID)
        {
            lock (lockObj)
                groups.RemoveAll(g => g.UniqueID == uniqueID);
            Save();
        }

        /// <summary>
        /// Returns the group of that name (any case) with its domains that exist, or null.
        /// </summary>
        public LdapGroup GetGroupByName(string groupName)
        {
            LdapGroupEntry entry = null;
            lock (lockObj)
                entry = groups.Find(g => string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                return null;

            List<Domain> domains = new List<Domain>();
            foreach (string domainName in entry.Domains)
            {
                Domain domain;
                if (Mailman.Get().GetDomain(domainName, out domain) && domain != null)
                    domains.Add(domain);
            }
            return new LdapGroup(entry.UniqueID, entry.Name, entry.Password, domains.ToArray(), entry.Comment);
        }

        private void Load()
        {
            if (!File.Exists(configPath))
                return;

            List<string> defaults = new List<string>();
            using (XmlTextReader reader = new XmlTextReader(configPath))
            {
                reader.XmlResolver = null;
                LdapGroupEntry group = null;
                string current = "";
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        current = reader.Name.ToLowerInvariant();
                        if (current == "group")
                            group = new LdapGroupEntry();
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "group")
                    {
                        groups.Add(group);
                        group = null;
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        if (group == null)
                        {
                            if (current == "domain")
                                defaults.Add(reader.Value);
                            else if (current == "anonymousaccess")
                                anonymousAccess = bool.Parse(reader.Value);
                            continue;
                        }
                        switch (current)
                        {
                            case "uid": group.UniqueID = reader.Value; break;
                            case "name": group.Name = reader.Value; break;
                            case "password": group.Password = reader.Value; break;
                            case "comment": group.Comment = reader.Value; break;
                            case "domain": group.Domains.Add(reader.Value); break;
                        }
                    }
                }
            }
            defaultGroupDomains = defaults.ToArray();
        }

        /// <summary>
        /// Writes the file through a temp file, keeping the previous one as _bak.
        /// </summary>
        public void Save()
        {
            lock (lockObj)
            {
                string tempFile = configPath.Replace(".xml", "_temp.xml");
                using (XmlTextWriter writer = new XmlTextWriter(tempFile, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("LdapConfig");
                    writer.WriteElementString("AnonymousAccess", anonymousAccess.ToString());
                    writer.WriteStartElement("DefaultGroupDomains");
                    foreach (string domain in defaultGroupDomains)
                        writer.WriteElementString("Domain", domain);
                    writer.WriteEndElement();
                    foreach (LdapGroupEntry group in groups)
                    {
                        writer.WriteStartElement("Group");
                        writer.WriteElementString("UID", group.UniqueID);
                        writer.WriteElementString("Name", group.Name);
                        writer.WriteElementString("Password", group.Password);
                        writer.WriteElementString("Comment", group.Comment);
                        foreach (string domain in group.Domains)
                            writer.WriteElementString("Domain", domain);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                FileHelper.CommitTempFile(tempFile, configPath.Replace(".xml", "_bak.xml"), configPath);
            }
        }
    }
}
