/*
 * Keeps the configured smart hosts and decides, for a recipient address, whether one of them
 * should take mail for it. A BackupMX host matches when an IP from the recipient domain's MX
 * records belongs to it; a DomainForward host matches by its domain rule. Either kind then checks
 * the user, by no check, an SMTP probe, or caches loaded from a remote domain-admin web service.
 * Those caches are guarded by each host's CacheObj lock and refreshed behind timestamps, while the
 * host list itself is guarded by _lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ZallaLio.Config;
using EvbeDex.Common;
using EvbeDex.DNS;

namespace ZallaLio.Config.Smarthost
{
	public class SmartHostManager
	{
		/// <summary>
		/// The lock covers only reading or replacing the list reference. A caller that enumerates
		/// the returned list does so outside _lockObj.
		/// </summary>
		public List<SmartHost> SmartHosts 
		{ 
			get 
			{ 
				lock(_lockObj) 
					return _smartHosts; 
			} 
			set 
			{ 
				lock(_lockObj) 
					_smartHosts = value; 
			} 
		}

		private object _lockObj = new object();
		private List<SmartHost> _smartHosts = new List<SmartHost>();

		/// <summary>
		/// Returns null both when no host has the guid and when more than one does.
		/// </summary>
		public SmartHost Get(string guid)
		{
			lock (_lockObj)
			{
				var hosts = _smartHosts.Where(s => s.Guid.EqualsInvariant(guid)).ToArray();
				if (hosts.Length == 1)
					return hosts[0];
				else
					return null;
			}
		}

		public void Add(SmartHost host)
		{
			lock (_lockObj)
				_smartHosts.Add(host);
		}

		public void Clear()
		{
			lock (_lockObj)
				_smartHosts.Clear();
		}

        /// <summary>
        /// The MX lookup runs before the lock is taken, so the DNS query does not hold _lockObj.
        /// Hosts are tried in list order, and the first one that matches is returned through
        /// smartHost, which stays null when the result is false.
        /// </summary>
        public bool AcceptMailFor(string email, string domainName, out SmartHost smartHost)
        {
            string userName = Parser.StripUserName(email);
            smartHost = null;
            MXRecord[] mxRecords = MXLookup.Lookup(domainName);
            lock (_lockObj)
            {
                foreach (SmartHost _smartHost in _smartHosts)
                {
                    if (_smartHost.Type == SmartHostType.BackupMX)
                    {
                        foreach (MXRecord mxRecord in mxRecords)
                        {
                            // AcceptUser runs only after an IP match, once per matching MX record,
                            // until one record passes.
                            if (AcceptIP(_smartHost, mxRecord.IPs) && AcceptUser(_smartHost, userName, domainName))
                            {
                                smartHost = _smartHost;
                                return true;
                            }
                        }
                    }
                    else if (_smartHost.Type == SmartHostType.DomainForward)
                    {
                        if (AcceptDomain(_smartHost, domainName) && AcceptUser(_smartHost, userName, domainName))
                        {
                            smartHost = _smartHost;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

		public bool AcceptUser(SmartHost smartHost, string userName, string domainName)
		{
			switch (smartHost.VerifyType)
			{
				case SmartHostUserVerficiationType.None:
					return true;
				case SmartHostUserVerficiationType.SMTP:
					// The SMTP check receives the full address rebuilt as user@domain. Any
					// verification type not listed here is rejected.
					return CheckSMTP(smartHost, userName + "@" + domainName);
				case SmartHostUserVerficiationType.WebService:
					return CheckUserCache(smartHost, userName, domainName);
				default:
					return false;
			}
		}

		/// <summary>
		/// In the AllButSpecifiedDomains mode, DomainsToForward is read as an exclusion list: every
		/// domain passes except the ones listed there.
		/// </summary>
		public bool AcceptDomain(SmartHost smartHost, string domainName)
		{
			if (smartHost.Type != SmartHostType.DomainForward)
				return false;

			switch (smartHost.DomainVerifyType)
			{
				case DomainVerficationType.SpecifiedDomains:
					foreach (string domain in smartHost.DomainsToForward)
					{
						if (domain.EqualsInvariant(domainName))
							return true;
					}
					return false;
				case DomainVerficationType.AllButSpecifiedDomains:
					foreach (string domain in smartHost.DomainsToForward)
					{
						if (domain.EqualsInvariant(domainName))
							return false;
					}
					return true;
				// Membership in the cached domain list, in which an alias is resolved to its
				// target domain first.
				case DomainVerficationType.WebService:
					return CheckDomainCache(smartHost, domainName);
				default:
					return false;
			}
		}

		private bool CheckSMTP(SmartHost smartHost, string emailAddress)
		{
			emailAddress = emailAddress.ToLowerInvariant();
			if(smartHost.CheckSMTPUser(emailAddress))
			{
				return true;
			}

			return false;
		}

		public void UpdateCaches()
		{
			try
			{
				List<SmartHost> hosts = null;
				lock (_lockObj)
				{
					// The list is taken under the lock, and the slow web-service calls below then
					// run without holding _lockObj. An exception anywhere ends the whole pass
					// silently.
					hosts = _smartHosts.Clone();
					if (hosts == null)
						return;
				}

				foreach (SmartHost sh in hosts)
				{
					List<string> allDomains = null;
					DomainVerficationType domainVerificationType = sh.DomainVerifyType;

					// A BackupMX host that checks users by web service is treated as using
					// web-service domain verification, so its domain list is fetched to learn
					// which domains' users to load.
					if (sh.Type == SmartHostType.BackupMX && sh.VerifyType == SmartHostUserVerficiationType.WebService)
						domainVerificationType = DomainVerficationType.WebService;

					if(domainVerificationType == DomainVerficationType.WebService)
						UpdateDomainWebServiceCache(sh, out allDomains);

					if (sh.VerifyType == SmartHostUserVerficiationType.WebService)
					{
						switch (domainVerificationType)
						{
							case DomainVerficationType.SpecifiedDomains:
								foreach (string domain in sh.DomainsToForward)
									UpdateUserWebServiceCache(sh, domain);
								break;
							case DomainVerficationType.AllButSpecifiedDomains:
								// The out list is filled only when the service is actually
								// queried; inside the ten-minute window it comes back empty, and
								// no user caches are loaded in that pass. Excluded domains are
								// then dropped: if the service returns a.com and b.com and
								// DomainsToForward holds B.com, only a.com is refreshed.
								UpdateDomainWebServiceCache(sh, out allDomains);
								foreach (string domain in sh.DomainsToForward)
								{
									if (allDomains.Contains(domain.ToLowerInvariant()))
										allDomains.Remove(domain.ToLowerInvariant());
								}

								foreach (string domain in allDomains)
									UpdateUserWebServiceCache(sh, domain);
								break;
							case DomainVerficationType.WebService:
								foreach (string domain in allDomains)
									UpdateUserWebServiceCache(sh, domain);
								break;
							default:
								break;

						}
					}
				}
			}
			catch { }
		}
 
		private void UpdateDomainWebServiceCache(SmartHost smartHost, out List<string> domainNames)
		{
			domainNames = new List<string>();
			lock (smartHost.CacheObj)
			{
				if (smartHost.NextUpdateDomainCache > DateTime.UtcNow) // only check the webservice every 10 min max
					return;

				try
				{
					EvbeDex.ZallaLio.MailStore.svcDomainAdmin.svcDomainAdmin svc = new EvbeDex.ZallaLio.MailStore.svcDomainAdmin.svcDomainAdmin();
					svc.Url = smartHost.WebServiceUrl + "Services/svcDomainAdmin.asmx";
                    EvbeDex.ZallaLio.MailStore.svcDomainAdmin.DomainListResult result = svc.GetAllDomains(smartHost.ZallaLioUsername, smartHost.ZallaLioPassword);
                    EvbeDex.ZallaLio.MailStore.svcDomainAdmin.DomainAliasInfoResult domainAliasesResult = svc.GetAllDomainAliases(smartHost.ZallaLioUsername, smartHost.ZallaLioPassword);
					if (result.Result)
					{
						// Caches are cleared only after a successful result, so a failed call
						// leaves the previous entries in place.
						smartHost.DomainCache.Clear();
						foreach (string name in result.DomainNames)
						{
							domainNames.Add(name.ToLowerInvariant());
							// Domains are stored as hashes of the lowercased name, and lookups
							// must hash the same way.
							smartHost.DomainCache.Add(name.ToLowerInvariant().HashString());
						}                        
					}
                    if (domainAliasesResult.Result)
                    {
                        smartHost.DomainAliasCache.Clear();
                        foreach (var domainAlias in domainAliasesResult.DomainAliases)
                        {
                            // Maps a lowercased alias to its lowercased target domain.
                            smartHost.DomainAliasCache[domainAlias.Name.ToLowerInvariant()] = domainAlias.DomainName.ToLowerInvariant();
                        }
                    }
				}
				catch { }
				finally
				{
					// Set even when the call throws, so a failing service is asked again no sooner
					// than ten minutes later.
					smartHost.NextUpdateDomainCache = DateTime.UtcNow.AddMinutes(10);
				}
			}
		}

		private void UpdateUserWebServiceCache(SmartHost smartHost, string domainName)
		{
			lock (smartHost.CacheObj)
			{
				if (smartHost.NextUpdateUserCache(domainName) > DateTime.UtcNow)
					return;

				string domainNameLower = domainName.ToLowerInvariant();
				// The user, catch-all and next-update caches are all keyed by the hash of the
				// lowercased domain.
				int key = domainNameLower.HashString();

				if (!smartHost.UserCache.ContainsKey(key))				
					smartHost.UserCache[key] = new List<int>();					

				List<int> users = smartHost.UserCache[key];
				try
				{
					EvbeDex.ZallaLio.MailStore.svcDomainAdmin.svcDomainAdmin svc = new EvbeDex.ZallaLio.MailStore.svcDomainAdmin.svcDomainAdmin();
					svc.Url = smartHost.WebServiceUrl + "Services/svcDomainAdmin.asmx";
                    EvbeDex.ZallaLio.MailStore.svcDomainAdmin.DomainUserInfoResult result = svc.GetDomainUsers(smartHost.ZallaLioUsername, smartHost.ZallaLioPassword, domainName);
					if (result.Result)
					{
						users.Clear();
						// remove existing aliases for this domain
                        smartHost.DomainAliasCache = smartHost.DomainAliasCache.Where(dac => dac.Value != domainNameLower).ToDictionary(d => d.Key, d => d.Value);
						smartHost.CatchAllCache[key] = result.CatchAll;
						
						foreach (string user in result.Users)
							users.Add(Parser.StripUserName(user).ToLowerInvariant().HashString());

						foreach (string alias in result.DomainAliases)
							smartHost.DomainAliasCache[alias.ToLowerInvariant()] = domainNameLower;
					}
				}
				catch { }
				finally
				{
					smartHost.NextUpdateCache[key] = DateTime.UtcNow.AddMinutes(10);
				}
			}
		}

		/// <summary>
		/// An alias is resolved to its target domain before the lookup, so users are looked up
		/// under the real domain. A domain with catch-all set accepts any user. CacheObj is taken
		/// again inside UpdateUserWebServiceCache, which is allowed because C# locks are reentrant.
		/// </summary>
		private bool CheckUserCache(SmartHost smartHost, string userName, string domainName)
		{
			if (smartHost.VerifyType != SmartHostUserVerficiationType.WebService)
				return false;
        
			lock (smartHost.CacheObj)
			{
                var key = domainName.ToLowerInvariant();
                var keyInt = key.HashString();
                string domainNameToUse = domainName;
				if (smartHost.DomainAliasCache.ContainsKey(key))
				{
                    domainNameToUse = smartHost.DomainAliasCache[key];
					keyInt = domainNameToUse.HashString();
				}

				UpdateUserWebServiceCache(smartHost, domainNameToUse);

				if (smartHost.CatchAllCache.ContainsKey(keyInt) && smartHost.CatchAllCache[keyInt])
					return true;

                var userKey = userName.ToLowerInvariant().HashString();
                if (smartHost.UserCache[keyInt].Contains(userKey))
					return true;
			}

			return false;
		}

		private bool CheckDomainCache(SmartHost smartHost, string domainName)
		{
			if (smartHost.DomainVerifyType != DomainVerficationType.WebService)
				return false;

			lock (smartHost.CacheObj)
			{
				List<string> removeDomains = new List<string>();
				// Refreshes the domain and alias caches first; the returned list is not used here.
				UpdateDomainWebServiceCache(smartHost, out removeDomains);

                var key = domainName.ToLowerInvariant();
				var keyInt = key.HashString();
				if (smartHost.DomainAliasCache.ContainsKey(key))
					keyInt = smartHost.DomainAliasCache[key].HashString();

				if (smartHost.DomainCache.Contains(keyInt))
					return true;
			}

			return false;
		}

		/// <summary>
		/// An address matches if it falls in the host's range (when IsRange is set) or equals its
		/// Address; the first matching IP decides.
		/// </summary>
		public bool AcceptIP(SmartHost smartHost, string[] ips)
		{
			if (smartHost.Type != SmartHostType.BackupMX)
				return false;

			foreach (string ip in ips)
			{
				if (smartHost.IsRange && smartHost.IPRange.CheckIP(ip))
					return true;
				if (smartHost.Address.EqualsInvariant(ip))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Writes each host's XML in list order under the lock; the caller owns the writer and
		/// closes it.
		/// </summary>
		public void Save(XmlTextWriter writer)
		{
			lock (_lockObj)
			{
				foreach (SmartHost sh in _smartHosts)
					sh.ToXml(writer);
			}
		}
	}
}
