using System;
using System.Collections.Generic;
using System.Xml;

using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval.Gmail
{
    /// <summary>
    /// Collection of Gmail accounts
    /// </summary>
    public class GmailAccountCollection
    {
        /// <summary>
        /// The Gmail account list
        /// </summary>
        private readonly List<GmailAccountConfig> gmailAccountList = new List<GmailAccountConfig>();
        /// <summary>
        /// For thread safety
        /// </summary>
        private readonly object gmailAccountListLockObj = new object();

        #region Accessors
        
        /// <summary>
        /// The list of Gmail accounts
        /// </summary>
        public GmailAccountConfig[] GmailAccounts
        {
            get
            {
                // Starts empty so the getter never returns null, even with no accounts configured.
                GmailAccountConfig[] gmailAccounts = new GmailAccountConfig[0];
                // Copies the list under the lock so callers can enumerate the snapshot while other
                // threads add, update or remove entries.
                lock (gmailAccountListLockObj)
                    gmailAccounts = gmailAccountList.ToArray();
                return gmailAccounts;
            }
        }
        /// <summary>
        /// The number of Gmail accounts configured
        /// </summary>
        public int Count { get { return gmailAccountList.Count; } }

        #endregion

        #region Manage Gmail Accounts

        /// <summary>
        /// Retrieves the Gmail account configuration with the matching guid
        /// </summary>
        /// <param name="guid">The guid to find</param>
        /// <returns>The Gmail account, or null if not found</returns>
        public GmailAccountConfig GetGmailAccount(string guid)
        {
            lock (gmailAccountListLockObj)
            {
                // Matching ignores surrounding whitespace and letter case, so "AB12" and " ab12 "
                // name the same account.
                string compareValue = guid.Trim().ToLowerInvariant();
                // Walks from the end, so if two entries share a guid the one added last is
                // returned.
                for (int i = gmailAccountList.Count - 1; i >= 0; i--)
                {
                    if (compareValue == gmailAccountList[i].Guid.Trim().ToLowerInvariant())
                        return gmailAccountList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a configuration for a Gmail account. If no guid is set, then a guid will be assigned
        /// </summary>
        /// <param name="gmailAccount">The Gmail to add</param>
        public void AddGmailAccount(GmailAccountConfig gmailAccount)
        {
            lock (gmailAccountListLockObj)
            {
                // An empty guid gets a new 32-character hex id with the dashes stripped. A guid
                // that is already set is kept as it is and not checked against existing entries.
                if (gmailAccount.Guid.Length == 0)
                    gmailAccount.Guid = Guid.NewGuid().ToString().Replace("-", "");

                // The caller's object is stored itself, so later changes to it show up in the
                // collection.
                gmailAccountList.Add(gmailAccount);
            }
        }

        /// <summary>
        /// Updates the Gmail account with the matching guid. The Gmail account's guid must be set before calling
        /// </summary>
        /// <param name="gmailAccount">The gmail account to update</param>
        public void UpdateGmailAccount(GmailAccountConfig gmailAccount)
        {
            lock (gmailAccountListLockObj)
            {
                // Uses the same whitespace- and case-insensitive match as the lookup, so the guid
                // must already be set on the passed object.
                string compareValue = gmailAccount.Guid.Trim().ToLowerInvariant();
                for (int i = gmailAccountList.Count - 1; i >= 0; i--)
                {
                    if (compareValue == gmailAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        // Only the last matching entry is replaced. If no entry matches, nothing
                        // is added and no error is raised.
                        gmailAccountList[i] = gmailAccount;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the Gmail account with the matching guid
        /// </summary>
        /// <param name="guid">The guid to match</param>
        public void RemoveGmailAccount(string guid)
        {
            lock (gmailAccountListLockObj)
            {
                string compareValue = guid.Trim().ToLowerInvariant();
                for (int i = gmailAccountList.Count - 1; i >= 0; i--)
                {
                    if (compareValue == gmailAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        // Only the last matching entry is removed. An unknown guid leaves the list
                        // unchanged.
                        gmailAccountList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes this object to the given Xml Writer.
        /// </summary>
        /// <param name="xmlWriter">The writer to serialize to.</param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("GmailRetrieval");
            
            // Goes through the property so it writes a locked snapshot, and concurrent changes
            // cannot break the enumeration.
            foreach (GmailAccountConfig gmailAccount in GmailAccounts)
            {
                gmailAccount.SaveToXml(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Deserializes a XML reader into a new Gmail accounts object.
        /// </summary>
        /// <param name="xmlReader">The reader whose element should be deserialized.</param>
        /// <returns>A new Gmail accounts object populated with the given reader's data.</returns>
        public static GmailAccountCollection LoadFromXml(XmlTextReader xmlReader)
        {
            GmailAccountCollection gmailAccountCollection = new GmailAccountCollection();

            // Reads on from the current position until the closing GmailRetrieval tag, or to the
            // end of input if that tag never appears.
            while (xmlReader.Read())
            {
                // The end tag is matched case-insensitively, as are the element names below.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "gmailretrieval")
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    switch (xmlReader.Name.ToLowerInvariant())
                    {
                        case "gmailaccount":
                            // Loading goes through AddGmailAccount, so an account saved without a
                            // guid gets a fresh one each time it is loaded.
                            gmailAccountCollection.AddGmailAccount(GmailAccountConfig.LoadFromXml(xmlReader));
                            break;
                    }
                }
            }

            return gmailAccountCollection;
        }

        #endregion
    }
}
