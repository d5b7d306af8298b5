/*
 * Holds a mail alias name paired with its domain name. Its hash key trims and lowercases the
 * alias, so " Sales " and "sales" map to the same key.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{ 
	public class DomainListAliasItem
	{
        public string name = "";
        public string domainName = "";

        public DomainListAliasItem(string name, string domainName)
        {
            this.name = name;
            this.domainName = domainName;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", name, domainName);
        }

        public string GetHashKey()
        {
        	return name.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Static form gives lookups the same key rule without needing an instance.
        /// </summary>
        public static string GetHashKey(string aliasName)
        {
        	return aliasName.Trim().ToLowerInvariant();
        }

    }
}
