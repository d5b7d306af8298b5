using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.Common.Text;
using EvbeDex.Common.SimpleLogging;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Defines an email whitelist and provides access to common methods.
    /// all operations are thread safe
    /// </summary>
    [Serializable]
    public class EmailWhitelist
    {
        //Definition
        private List<string> emailAddresses = new List<string>();
        /// <summary>
        /// Entries loaded through SetList are trimmed and lowercased. Every locked member locks on
        /// this instance.
        /// </summary>
        private List<string> domains = new List<string>();

        /// <summary>
        /// Initalizes a new <see cref="EmailWhitelist" /> instance.
        /// </summary>
        public EmailWhitelist()
        {
        }

        /// <summary>
        /// Returns a copy of the domain whitelist
        /// </summary>
        public string[] Domains
        {
            get
            {
                // A copy is returned so callers can enumerate it without holding the lock.
                lock (this)
                {
                    return this.domains.ToArray();
                }
            }
        }

        
        /// <summary>
        /// Adds a new email address to the whitelist
        /// </summary>
        /// <param name="address"></param>
        public void AddAddress(string address)
        {
            lock (this)
            {
                emailAddresses.Add(address);
            }
        }

        /// <summary>
        /// Returns a copy of the email address whitelist
        /// </summary>
        public string[] EmailAddresses
        {
            get
            {
                lock (this)
                {
                    return this.emailAddresses.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns a copy of all the whitelisted addresses and domains
        /// </summary>
        public string[] Addresses
        {
            get
            {
                // Addresses come before domains. The copy is taken under the lock and the array is
                // built after it.
                List<string> list = new List<string>();
                lock (this)
                {
                    list.AddRange(this.emailAddresses);
                    list.AddRange(this.domains);
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Determines if an address is whitelisted
        /// </summary>
        /// <param name="address">The address to check.  Can be user@domain.tld or domain.tld</param>
        /// <returns>True if the address is whitelisted</returns>
        public bool IsWhitelisted(string address)
        {
            // Lookups are trimmed and lowercased, and a blank value is never whitelisted.
            address = address.Trim().ToLowerInvariant();
            if (address.Length == 0) return false;

            string[] temp = address.Split('@');
            string lookupDomain = (temp.Length == 1) ? temp[0] : temp[1];

            lock (this)
            {
                //Check the full email addresses
                int x;
                for (x = 0; x < this.emailAddresses.Count; x++)
                {
                    // An entry in the address list also matches when it equals the lookup domain.
                    if (this.emailAddresses[x] == address || this.emailAddresses[x] == lookupDomain)
                        return true;
                }

                //Then check the domains
                {
                    for (int i = 0; i < domains.Count; i++)
                    {
                        if (domains[i] == lookupDomain)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The domains as entries with an ID (the system trusted-senders page lists and edits them).
        /// </summary>
        public List<global::ZallaLio.Config.EmailWhiteListEntry> DomainEntries
        {
            get { return global::ZallaLio.Config.EmailWhiteListEntry.FromValues(Domains, global::ZallaLio.Config.AddressOrDomain.Domain); }
        }

        /// <summary>
        /// The email addresses as entries with an ID.
        /// </summary>
        public List<global::ZallaLio.Config.EmailWhiteListEntry> AddressEntries
        {
            get { return global::ZallaLio.Config.EmailWhiteListEntry.FromValues(EmailAddresses, global::ZallaLio.Config.AddressOrDomain.Address); }
        }

        /// <summary>
        /// Removes the address or domain whose entry has the given ID.
        /// </summary>
        public void RemoveID(string id)
        {
            foreach (global::ZallaLio.Config.EmailWhiteListEntry entry in AddressEntries.Concat(DomainEntries))
            {
                if (entry.ID == id)
                {
                    RemoveAddress(entry.Value);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes a whitelisted address
        /// </summary>
        /// <param name="address">The address to remove.  Can be user@domain.tld or domain.tld</param>
        public void RemoveAddress(string address)
        {
            lock (this)
            {
                // Only the first match in each list is removed. The break is needed because
                // removing an item while a foreach is running makes the enumerator throw.
                foreach (string domain in domains)
                {
                    if (domain.EqualsInvariant(address))
                    {
                        domains.Remove(domain);
                        break;
                    }
                }

                foreach (string email in emailAddresses)
                {
                    if (email.EqualsInvariant(address))
                    {
                        emailAddresses.Remove(email);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the complete list.
        /// </summary>
        /// <param name="addresses">Addresses.</param>
        public void SetList(string[] addresses)
        {
            lock (this)
            {
                this.emailAddresses.Clear();
                this.domains.Clear();
                for (int i = 0; i < addresses.Length; i++)
                {
                    // The caller's array is overwritten with the trimmed, lowercased values. Blank
                    // entries are skipped and duplicates are kept.
                    addresses[i] = addresses[i].Trim().ToLowerInvariant();
                    if (addresses[i].Length == 0)
                        continue;

                    if (IsFullAddress(addresses[i]))
                        this.emailAddresses.Add(addresses[i]);
                    else
                        this.domains.Add(addresses[i]);
                }
            }
        }

        /// <summary>
        /// Determines if the given address is a full email address
        /// </summary>
        /// <param name="address">The address to check</param>
        /// <returns>True if it contains an @ sign</returns>
        private bool IsFullAddress(string address)
        {
            // Any "@" marks a full address, wherever it appears.
            return address.IndexOf("@") != -1;
        }
    }
}
