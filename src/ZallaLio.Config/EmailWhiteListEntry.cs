using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ZallaLio.Config
{
    /// <summary>
    /// One trusted sender (whitelist entry) of a user or a domain. The store keeps the values
    /// only, so the ID is made from the value (case ignored): the same entry has the same ID on
    /// every read, which is what the pages pass around to edit or delete it.
    /// </summary>
    [Serializable]
    public class EmailWhiteListEntry
    {
        // Properties: the trusted-senders grids bind their columns by property name.
        public string ID { get; set; }
        public AddressOrDomain Type { get; set; }
        public string Value { get; set; }
        // The store keeps no description: the system trusted-senders grid shows the column empty.
        public string Description { get; set; }

        public EmailWhiteListEntry(AddressOrDomain type, string value)
        {
            Type = type;
            Value = value;
            ID = IdOf(value);
        }

        /// <summary>
        /// The entries of the stored values, in their order.
        /// </summary>
        public static List<EmailWhiteListEntry> FromValues(string[] values, AddressOrDomain type)
        {
            List<EmailWhiteListEntry> entries = new List<EmailWhiteListEntry>();
            foreach (string value in values ?? new string[0])
                entries.Add(new EmailWhiteListEntry(type, value));
            return entries;
        }

        /// <summary>
        /// The values of the entries, as the store keeps them.
        /// </summary>
        public static string[] ToValues(List<EmailWhiteListEntry> entries)
        {
            return entries.ConvertAll(e => e.Value).ToArray();
        }

        private static string IdOf(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes((value ?? string.Empty).Trim().ToLowerInvariant()));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
