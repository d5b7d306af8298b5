using System;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval.Exchange
{
    /// <summary>
    /// Collection of all of the Exchange accounts to process
    /// </summary>
    public class ExchangeAccountCollection
    {
        private readonly System.Collections.Generic.List<ExchangeAccountConfig> exchangeAccountList = new System.Collections.Generic.List<ExchangeAccountConfig>();
        /// <summary>
        /// Guards exchangeAccountList; each public member except Count takes this lock.
        /// </summary>
        private readonly object exhcangeAccountListLockObj = new object();

        /// <summary>
        /// Pointer to all of the Exchangeaccounts that are in the collection.
        /// </summary>
        public ExchangeAccountConfig[] ExchangeAccounts
        {
            get
            {
                // Returns a copy so callers can enumerate while accounts are added or removed.
                var temp = new ExchangeAccountConfig[0];
                lock (exhcangeAccountListLockObj)
                    temp = exchangeAccountList.ToArray(); //copy pointers to local for list of accounts
                return temp; //return the list of the local copy
            }
        }

        /// <summary>
        /// Count of how many accounts are in the collection
        /// </summary>
        public int Count
        {
            // Read without the lock, so the value may already be out of date once returned.
            get { return exchangeAccountList.Count; }
        }

        /// <summary>
        /// Gets an exchange account by guid if it exists
        /// </summary>
        /// <param name="guid">guid to search for</param>
        /// <returns>null, if account not found</returns>
        public ExchangeAccountConfig GetExchangeAccount(string guid)
        {
            lock (exhcangeAccountListLockObj)
            {
                // Guids are compared trimmed and without regard to case; the search runs from the
                // end, so the last added match wins.
                var g = guid.Trim().ToLowerInvariant();
                for (int i = exchangeAccountList.Count - 1; i >= 0; i--)
                    if (g == ((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccountList[i]).Guid.Trim().ToLowerInvariant())
                        return exchangeAccountList[i];
            }

            return null;
        }

        /// <summary>
        /// Adds an exchange account to the collection
        /// </summary>
        /// <param name="exchangeAccount">Exchange account to add</param>
        public void AddExchangeAccount(ExchangeAccountConfig exchangeAccount)
        {
            lock (exhcangeAccountListLockObj)
            {
                // Accounts without a guid get a new 32-character hex one, so the later lookup,
                // update and remove calls can find them.
                if (((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccount).Guid.Length == 0)
                    ((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccount).Guid = Guid.NewGuid().ToString().Replace("-", "");

                // No duplicate check; two accounts with the same guid can both be held.
                exchangeAccountList.Add(exchangeAccount);
            }
        }

        /// <summary>
        /// Updates an existing Exchange account in the collection if it exists
        /// </summary>
        /// <param name="exchangeAccount">Exchange account to update</param>
        public void UpdateExchangeAccount(ExchangeAccountConfig exchangeAccount)
        {
            lock (exhcangeAccountListLockObj)
            {
                var g = ((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccount).Guid.Trim().ToLowerInvariant();
                for (int i = exchangeAccountList.Count - 1; i >= 0; i--)
                {
                    if (g == ((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccountList[i]).Guid.Trim().ToLowerInvariant())
                    {
                        // Replaces the stored object; a guid not found is ignored, and the account
                        // is not added.
                        exchangeAccountList[i] = exchangeAccount;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes an existing Exchange account in the collection from the list if it exists
        /// </summary>
        /// <param name="guid">Guid of the account to remove</param>
        public void RemoveExchangeAccount(string guid)
        {
            lock (exhcangeAccountListLockObj)
            {
                var g = guid.Trim().ToLowerInvariant();
                for (int i = exchangeAccountList.Count - 1; i >= 0; i--)
                {
                    if (g == ((BaseMailAccountConfig<ExchangeAccountConfig>) exchangeAccountList[i]).Guid.Trim().ToLowerInvariant())
                    {
                        exchangeAccountList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the collection to xml
        /// </summary>
        /// <param name="xmlWriter">Writer to use for saving</param>
        public void SaveToXml(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ExchangeRetrieval");
            // Goes through the snapshot property, so saving doesn't hold the lock while writing.
            foreach (var account in ExchangeAccounts)
                ((BaseMailAccountConfig<ExchangeAccountConfig>) account).SaveToXml(xmlWriter);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads the collection from xml
        /// </summary>
        /// <param name="xmlReader">Reader to read from to load accounts</param>
        /// <returns>Collection of Exchange accounts</returns>
        public static ExchangeAccountCollection LoadFromXml(System.Xml.XmlTextReader xmlReader)
        {
            var list = new ExchangeAccountCollection();

            while (xmlReader.Read())
            {
                // Reads until the closing ExchangeRetrieval tag or the end of the document.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "exchangeretrieval")
                {
                    break;
                }

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    var element = xmlReader.Name.ToLowerInvariant();
                    // Each account is passed through AddExchangeAccount, so entries without a guid
                    // get one while loading.
                    if (element == "exchangeaccount")
                        list.AddExchangeAccount(ExchangeAccountConfig.LoadFromXml(xmlReader));
                }
            }

            return list;
        }
    }
}
