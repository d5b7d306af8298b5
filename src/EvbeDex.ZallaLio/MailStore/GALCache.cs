/*
 * Keeps a domain's global address list in memory and saves it to GALCache.xml in the domain
 * directory. The constructor loads the list through DataManager.ReadConfigFile, with a backup file
 * as the second path. Every add, update or delete rewrites the whole list to a .tmp file, which
 * DataManager.CommitTempFile then turns into the main and backup files. Users are matched by
 * exact, case-sensitive email.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Cache of the global address list of a domain.
    /// </summary>
    [Serializable]
    public class GALCache
    {
        /// <summary>
        /// Domain directory that holds GALCache.xml, GALCache_bak.xml and the temporary file.
        /// </summary>
        private string _path;

        /// <summary>
        /// List of users
        /// </summary>
        public List<GALUser> UserList = new List<GALUser>();

        /// <summary>
        /// Wether the GALCACHE Existed or not.
        /// </summary>
        public bool doesntExist;

        /// <summary>
        /// Loads the GALCache from a domain path
        /// </summary>
        public GALCache(string DomainPath)
        {
            _path = DomainPath;
            // Load has no catch, so XML errors reach the caller of this constructor.
            Load();

            return;
        }

        /// <summary>
        /// Adds a new user to GAL Cache.
        /// </summary>
        public void AddUser(string guid, bool hiddenfromldap, string display, string email, string fullname)
        {
            // An existing user with the same email is updated in place and saved. Otherwise a new
            // entry is appended. Either way the whole file is rewritten.
            foreach (GALUser user in UserList)
            {
                if (user.email == email)
                {
                    user.DisplayAs = display;
                    user.HideFromLdap = hiddenfromldap;
                    user.guid = guid;
                    user.FullName = fullname;
                    Save();

                    return;
                }
            }

            GALUser userN = new GALUser();
            userN.DisplayAs = display;
            userN.email = email;
            userN.HideFromLdap = hiddenfromldap;
            userN.guid = guid;
            userN.FullName = fullname;
            UserList.Add(userN);
            Save();

            return;
        }

        public void DeleteUser(string email)
        {
            foreach (GALUser user in UserList)
            {
                if (user.email == email)
                {
                    // Returning right after Remove keeps the foreach from going on over a list
                    // that has just changed, which would throw. When no user matches, nothing is
                    // saved.
                    UserList.Remove(user);
                    Save();

                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Loads a user from the xml file
        /// </summary>
        private GALUser LoadUser(XmlTextReader reader)
        {
            // Reads nodes until </GALUser>. It remembers the last element name in lowercase and
            // stores each text node into the matching property. Unknown elements are ignored, and
            // a HideFromLdap value that does not parse is skipped, so the flag keeps its default.
            GALUser user = new GALUser();
            string name = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name.ToLowerInvariant() == "galuser")
                        break;

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    name = reader.Name.ToLowerInvariant();
                }

                if (reader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "displayas":
                                user.DisplayAs = reader.Value;
                                break;
                            case "email":
                                user.email = reader.Value;
                                break;
                            case "hidefromldap":
                                user.HideFromLdap = bool.Parse(reader.Value);
                                break;
                            case "guid":
                                user.guid = reader.Value;
                                break;
                            case "fullname":
                                user.FullName = reader.Value;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return user;
        }

        /// <summary>
        /// Loads the GAL Cache XML file
        /// </summary>
        private void Load()
        {
            XmlTextReader myReader = null;

            try
            {
                myReader = DataManager.ReadConfigFile(Path.Combine(_path, "GALCache.xml"),
                    Path.Combine(_path, "GALCache_bak.xml"));
                // ReadConfigFile is handed both the main and the backup path. A null reader counts
                // as "no cache" rather than as an error.
                if (myReader == null)
                {
                    doesntExist = true;
                    return;
                }

                // With no resolver, external resources referenced by the XML are not fetched.
                // Whitespace-only nodes are not reported.
                myReader.XmlResolver = null;
                myReader.WhitespaceHandling = WhitespaceHandling.None;
                while (myReader.Read())
                {
                    if (myReader.NodeType == XmlNodeType.EndElement)
                        if (myReader.Name.ToLowerInvariant() == "galcache")
                            break;

                    // LoadUser consumes the reader through the user's end tag, so this loop
                    // resumes after that user.
                    if (myReader.NodeType == XmlNodeType.Element)
                        if (myReader.Name.ToLowerInvariant() == "galuser")
                            UserList.Add(LoadUser(myReader));
                }
            }
            finally
            {
                if (myReader != null)
                    myReader.Close();
            }

            return;
        }

        /// <summary>
        /// Deletes GALCache from the physical drive.
        /// </summary>
        public void Delete()
        {
            string filePath = Path.Combine(_path, "GALCache");
            // Removes both the main and the backup file; File.Delete does not throw when a file is
            // missing. UserList keeps its entries.
            File.Delete(filePath + ".xml");
            File.Delete(filePath + "_bak.xml");
            doesntExist = true;
        }

        /// <summary>
        /// Static, so saves from every GALCache instance in the process run one at a time, even
        /// across domains.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// Saves the xml file
        /// </summary>
        public void Save()
        {
            lock (lockobj)
            {
                string filePath = Path.Combine(_path, "GALCache");
                // The full list is written to the .tmp file first, so the main file is only
                // touched by the commit step after writing has finished.
                XmlTextWriter myWriter = new XmlTextWriter(filePath + ".tmp", System.Text.Encoding.UTF8);
                myWriter.Formatting = System.Xml.Formatting.Indented;

                myWriter.WriteStartDocument();

                myWriter.WriteStartElement("GALCache");
                foreach (GALUser user in UserList)
                    user.Save(myWriter);

                myWriter.WriteEndElement();
                myWriter.WriteEndDocument();

                myWriter.Flush();
                myWriter.Close();

                DataManager.CommitTempFile(filePath + ".tmp", filePath + "_bak.xml", filePath + ".xml");
            }

            return;
        }
    }
}
