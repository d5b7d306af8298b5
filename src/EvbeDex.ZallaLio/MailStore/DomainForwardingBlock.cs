/*
 * Keeps one forwarding rule: an id, a target address and a set of domain names stored trimmed and
 * lowercased as Hashtable keys. Both constructors and SetDomains fill the set the same way, and
 * Contains answers lookups against it.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
	public class DomainForwardingBlock
	{
		public int				id						= 0; 
		public string			targetAddress			= "";
		/// <summary>
		/// Used only as a set: the keys are the normalized domains and every value is 0.
		/// </summary>
		public Hashtable		domainsHT				= new Hashtable();
		
		public DomainForwardingBlock(int id, string targetAddress, string[] domains)
		{
			this.id				= id;
			this.targetAddress	= targetAddress;
			
			for(int i = 0; i < domains.Length; i++)
			{
				// Normalizing makes " Example.COM" and "example.com" one key, and the Contains
				// check skips repeats because Hashtable.Add throws on an existing key.
				string domain = domains[i].Trim().ToLower();
				
				if(!domainsHT.Contains(domain))
					domainsHT.Add(domain, 0);
			}
		}
		
		public DomainForwardingBlock(int id, string targetAddress, ArrayList domainList)
		{
			this.id				= id;
			this.targetAddress	= targetAddress;
			
			foreach(string domain in domainList)
			{
				string domainName = domain.Trim().ToLower();
				
				if(!domainsHT.Contains(domainName))
					domainsHT.Add(domain.Trim().ToLower(), 0);
			}
		}
		
		/// <summary>
		/// The name is looked up as given, not trimmed or lowercased, so callers must pass the
		/// normalized form to get a match.
		/// </summary>
		public bool Contains(string domainName)
		{
			return domainsHT.Contains(domainName);
		}
		
		/// <summary>
		/// Replaces the whole set, so domains absent from the new array are dropped.
		/// </summary>
		public void SetDomains(string[] domains)
		{
			Hashtable newHT = new Hashtable();
			
			for(int i = 0; i < domains.Length; i++)
			{
				string domainName = domains[i].Trim().ToLower();
				
				if(!newHT.Contains(domainName))
					newHT.Add(domains[i].Trim().ToLower(), 0);
			}
			domainsHT = newHT;
		}
	}
}
