namespace EvbeDex.ZallaLio.MailStore
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using global::ZallaLio.Config.MailRetrieval;

    /// <summary>
    ///     The imap account collection.
    /// </summary>
    public class IMAPAccountCollection
    {
        /// <summary>
        /// The imap account list.
        /// </summary>
        private readonly List<ImapAccountConfig> imapAccountList = new List<ImapAccountConfig>();

        /// <summary>
        /// The imap account list lock obj.
        /// </summary>
        private readonly object imapAccountListLockObj = new object();

        /// <summary>
        ///     Gets IMAPAccounts.
        /// </summary>
        public ImapAccountConfig[] IMAPAccounts
        {
            get
            {
                // The empty array is always overwritten inside the lock; the snapshot lets callers
                // iterate without holding the lock.
                ImapAccountConfig[] ret = new ImapAccountConfig[0];

                lock (this.imapAccountListLockObj)
                {
                    ret = this.imapAccountList.ToArray();
                }

                return ret;
            }
        }

        /// <summary>
        ///     Gets Count.
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so under concurrent adds or removes the count may already
                // be stale when used.
                return this.imapAccountList.Count;
            }
        }

        /// <summary>
        /// The get imap account.
        /// </summary>
        /// <param name="guid">
        /// The guid.
        /// </param>
        /// <returns>
        /// The ZallaLio.Config.MailRetrieval.ImapAccountConfig.
        /// </returns>
        public ImapAccountConfig GetImapAccount(string guid)
        {
            string guidLower;
            lock (this.imapAccountListLockObj)
            {
                // Guids match ignoring case and surrounding spaces, so "AB12 " and "ab12" find the
                // same account; a null guid throws.
                guidLower = guid.Trim().ToLowerInvariant();
                for (int i = this.imapAccountList.Count - 1; i >= 0; i--)
                {
                    if (guidLower == this.imapAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        return this.imapAccountList[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The add imap account.
        /// </summary>
        /// <param name="iampAccount">
        /// The iamp account.
        /// </param>
        public void AddImapAccount(ImapAccountConfig iampAccount)
        {
            lock (this.imapAccountListLockObj)
            {
                // A blank Guid gets a new 32-hex-digit value with the dashes removed, so every
                // stored account can be found by Guid.
                if (iampAccount.Guid.Length == 0)
                {
                    iampAccount.Guid = Guid.NewGuid().ToString().Replace("-", "");
                }

                // Duplicate Guids are not rejected; lookups scan from the end, so the account
                // added last wins.
                this.imapAccountList.Add(iampAccount);
            }
        }

        /// <summary>
        /// The update imap account.
        /// </summary>
        /// <param name="imapAccount">
        /// The imap account.
        /// </param>
        public void UpdateImapAccount(ImapAccountConfig imapAccount)
        {
            string guidLower;
            lock (this.imapAccountListLockObj)
            {
                guidLower = imapAccount.Guid.Trim().ToLowerInvariant();
                for (int i = this.imapAccountList.Count - 1; i >= 0; i--)
                {
                    if (guidLower == this.imapAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        // Only the first match from the end is replaced; an account whose Guid is
                        // not present is silently not added.
                        this.imapAccountList[i] = imapAccount;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The remove imap account.
        /// </summary>
        /// <param name="guid">
        /// The guid.
        /// </param>
        public void RemoveImapAccount(string guid)
        {
            string guidLower;
            lock (this.imapAccountListLockObj)
            {
                guidLower = guid.Trim().ToLowerInvariant();
                for (int i = this.imapAccountList.Count - 1; i >= 0; i--)
                {
                    if (guidLower == this.imapAccountList[i].Guid.Trim().ToLowerInvariant())
                    {
                        // Removes a single entry even if several share the Guid.
                        this.imapAccountList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The save to xml.
        /// </summary>
        /// <param name="xmlWriter">
        /// The xml writer.
        /// </param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ImapRetrieval");
            // Iterates the locked snapshot so accounts added or removed during the write do not
            // break the loop.
            foreach (ImapAccountConfig acct in this.IMAPAccounts)
            {
                acct.SaveToXml(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The load from xml.
        /// </summary>
        /// <param name="xmlReader">
        /// The xml reader.
        /// </param>
        /// <returns>
        /// The EvbeDex.ZallaLio.MailStore.IMAPAccountCollection.
        /// </returns>
        public static IMAPAccountCollection LoadFromXml(XmlTextReader xmlReader)
        {
            IMAPAccountCollection accounts = new IMAPAccountCollection();
            while (xmlReader.Read())
            {
                // Reading stops at the closing ImapRetrieval tag, leaving the reader positioned
                // for the caller to continue the enclosing document.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "imapretrieval")
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string name = xmlReader.Name.ToLowerInvariant();
                    switch (name)
                    {
                        case "imapaccount":
                            // Each loaded account goes through AddImapAccount, so one with no Guid
                            // is given a fresh one on load.
                            accounts.AddImapAccount(ImapAccountConfig.LoadFromXml(xmlReader));
                            break;
                    }
                }
            }

            return accounts;
        }
    }
}
