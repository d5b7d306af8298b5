using System;
using System.Collections.Generic;
using ZallaLio.Config.PopRetrieval;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval.POP
{
    /// <summary>
    /// Contains a list of PopAccountConfigs. This is used as a storage container for serialization
    /// </summary>
    public class PopAccountCollection
    {
        /// <summary>
        /// Most access to this list goes through popAccountListLockObj. Count reads the list
        /// without taking the lock.
        /// </summary>
        private List<PopAccountConfig> popAccountList = new List<PopAccountConfig>();
        private readonly object popAccountListLockObj = new object();

        /// <summary>
        /// Gets the PopAccount list
        /// </summary>
        public PopAccountConfig[] PopAccounts
        {
            get
            {
                // The array is copied while the lock is held, so callers can enumerate it while
                // other threads change the list.
                PopAccountConfig[] accountList = new PopAccountConfig[0];
                lock (popAccountListLockObj)
                {
                    accountList = popAccountList.ToArray();
                }
                return accountList;
            }
        }

        /// <summary>
        /// Gets the number of configured accounts
        /// </summary>
        public int Count
        {
            get { return popAccountList.Count; }
        }

        /// <summary>
        /// Gets the specific PopAccount with the specified GUID
        /// </summary>
        /// <param name="guid">The GUID of the account to return</param>
        /// <returns>The PopAccountConfig which was found</returns>
        public PopAccountConfig GetPopAccount(string guid)
        {
            lock (popAccountListLockObj)
            {
                // GUIDs are compared trimmed and in lower case, so differences in case or
                // surrounding spaces still match. A null guid throws.
                guid = guid.Trim().ToLowerInvariant();
                // The search runs from the end, so when GUIDs repeat, the account added last is
                // returned. Null is returned when nothing matches.
                for (int i = popAccountList.Count - 1; i >= 0; i--)
                {
                    if (guid == popAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        return popAccountList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a PopAccount to this list.
        /// </summary>
        /// <param name="popAccount">The account to add</param>
        public void AddPopAccount(PopAccountConfig popAccount)
        {
            lock (popAccountListLockObj)
            {
                // An empty Guid gets a new 32 character hex value with no dashes. Adding does not
                // check for duplicate GUIDs.
                if (popAccount.Guid.Length == 0)
                {
                    popAccount.Guid = Guid.NewGuid().ToString().Replace("-", "");
                }

                popAccountList.Add(popAccount);
            }
        }

        /// <summary>
        /// Updates a specific PopAccount with the account information
        /// </summary>
        /// <param name="popAccount">The account to update</param>
        public void UpdatePopAccount(PopAccountConfig popAccount)
        {
            lock (popAccountListLockObj)
            {
                string guid = popAccount.Guid.Trim().ToLowerInvariant();
                // Only the last matching entry is replaced. If nothing matches, nothing is added
                // and no error is raised.
                for (int i = popAccountList.Count - 1; i >= 0; i--)
                {
                    if (guid == popAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        popAccountList[i] = popAccount;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes a pop account based on guid
        /// </summary>
        /// <param name="guid">The account guid</param>
        public void RemovePopAccount(string guid)
        {
            lock (popAccountListLockObj)
            {
                guid = guid.Trim().ToLowerInvariant();
                // Only the last entry with this GUID is removed, so any earlier duplicates stay in
                // the list.
                for (int i = popAccountList.Count - 1; i >= 0; i--)
                {
                    if (guid == popAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        popAccountList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves configuration options for all PopAccounts contained in the list to an XML stream
        /// </summary>
        /// <param name="xmlWriter">The stream to save to</param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("PopRetrieval");

            // This loops over the copied array, so the lock is not held while each account writes
            // its XML.
            foreach (PopAccountConfig p in PopAccounts)
            {
                p.SaveToXml(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads PopAccountConfigs from an XML stream
        /// </summary>
        /// <param name="xmlReader">The stream to load from</param>
        /// <returns>The PopAccountCollection which was loaded</returns>
        public static PopAccountCollection LoadFromXml(XmlTextReader xmlReader)
        {
            PopAccountCollection popAccounts = new PopAccountCollection();

            // The reader is expected to sit inside a PopRetrieval element. Reading stops at its
            // end tag, whose name is matched in any case, or at the end of the stream.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "popretrieval")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string elementName = xmlReader.Name.ToLowerInvariant();
                    if (elementName == "popaccount")
                    {
                        // Each account goes through AddPopAccount, so a loaded account with an
                        // empty Guid gets a new one.
                        popAccounts.AddPopAccount(PopAccountConfig.LoadFromXml(xmlReader));
                    }
                }
            }

            return popAccounts;
        }
    }
}
