using System;
using System.Xml.Serialization;

using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// MessageArchiveRule data class
	/// </summary>
    public class MessageArchiveRule
    {
        /// <summary>
        /// Kept as given by the constructor; use GetHashKey when a case-insensitive key is needed.
        /// </summary>
        public string domain = "";
        public string archivePath = "";
        public bool incoming = false;
        public bool outgoing = false;

        /// <summary>
        /// Empty contructor
        /// </summary>
        public MessageArchiveRule()
        {
        }

        /// <summary>
        /// MessageArchiveRule constructor
        /// </summary>
        /// <param name="domain">Domain the rule applies to</param>
        public MessageArchiveRule(string domain)
        {
            this.domain = domain;
        }

        /// <summary>
        /// Normalizes a domain into a lookup key by trimming and lowercasing, so "Example.COM " and
        /// "example.com" give the same key. A null domain throws.
        /// </summary>
        public static string GetHashKey(string domain)
        {
            return domain.Trim().ToLower();
        }
    }

}
