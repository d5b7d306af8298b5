using System;
using EvbeDex.Common;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Represents a domain alias.  This can be used to represent the domain name of another domain on a user without actually creating a user or domain.
	/// </summary>
	public class DomainAlias
	{
		/// <summary>
		/// The name of the domain alias
		/// </summary>
		public string name = "";
		/// <summary>
		/// The real name of the domain that is being aliased.
		/// </summary>
		public string domainName = "";

		/// <summary>
		/// Alias with no values.  Not usable without setting values first
		/// </summary>
		public DomainAlias() { }
		/// <summary>
		/// Alias with the specified name and actual domain name
		/// </summary>
		/// <param name="name">Alias name</param>
		/// <param name="domainName">Domain this points to.</param>
		public DomainAlias(string name, string domainName) 
		{ 
			this.name = name; 
			this.domainName = domainName; 
		}

		/// <summary>
		/// Gets the hashtable key for the alias.
		/// </summary>
		/// <returns></returns>
		public string GetHashKey()
		{
			// Keys are upper-cased with the invariant culture so aliases match case-insensitively.
			// This must agree with the static overload below.
			return name.ToUpperInvariant();
		}

		/// <summary>
		/// Gets the hashtable key for the specified alias name.
		/// </summary>
		/// <param name="aliasName">The alias to get the key for.</param>
		/// <returns></returns>
		public static string GetHashKey(string aliasName)
		{
			return aliasName.ToUpperInvariant();
		}
    }
}
