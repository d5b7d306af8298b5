/*
 * Holds mail-store entries for domains and accounts, each of which can give a key that ignores
 * case and surrounding whitespace for lookup tables.
 */
using System;
using System.Security.Cryptography; 
using System.Web;
using EvbeDex.Common.SQLite;

namespace EvbeDex.ZallaLio.MailStore {
	public class DomainListDomainItem {
		public string name = "", directory = "";
		
		public DomainListDomainItem(string name, string directory) {
			this.name = name; this.directory = directory;
		}

		public override string ToString() {
			return string.Format("{0}, \"{1}\"", this.name, this.directory);
		}
		/// <summary>
		/// Trims and lowercases, so " Example.COM " keys as "example.com"; the static overload
		/// gives the same key from a bare name without needing an instance.
		/// </summary>
		public string GetHashKey() { return name.Trim().ToLowerInvariant(); }
		public static string GetHashKey(string domainName) { return domainName.Trim().ToLowerInvariant(); }
	}
	public class AccountItem {
		public AccountType type;
		public string name = "";

		public AccountItem(string name, AccountType type) {
			this.name = name; this.type = type;
		}

		public override string ToString() {
			// The format indices swap the order, so the type prints before the name.
			return string.Format("{1}: {0}", this.name, this.type);
		}
		public string GetHashKey() { return name.Trim().ToLowerInvariant(); }
		public static string GetHashKey(string accountName) { return accountName.Trim().ToLowerInvariant(); }
	}
	
}
