using System.Net;
using EvbeDex.ZallaLio.DnsLookupLib;



namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// Class for all DNS lookup commands
	/// </summary>
	public class DnsLookup
	{
		/// <summary>
		/// The DNS servers used for lookup
		/// </summary>
		public static string[] DnsServers 
		{
			get { 
				// Lazily replaces a null server list with an empty array so callers never receive
				// null.
				if (EvbeDex.ZallaLio.DnsLookupLib.DnsLookup.dnsServers == null)
					EvbeDex.ZallaLio.DnsLookupLib.DnsLookup.dnsServers = new string[] { };
				return EvbeDex.ZallaLio.DnsLookupLib.DnsLookup.dnsServers;
			}
			set 
			{
				// Stores a copy, so later changes to the caller's array do not alter the servers
				// in use. A null value throws here.
				EvbeDex.ZallaLio.DnsLookupLib.DnsLookup.dnsServers = (string[])value.Clone();
			}
		}

		/// <summary>
		/// Gets the A records for a specific domain
		/// </summary>
		/// <param name="domain">The domain to lookup</param>
		/// <returns>The A records of the domain in a string array</returns>
		public static string[] GetARecords(string domain)
		{
			string[] records = new string[0];
			// Any lookup failure, including an unknown host, yields an empty array rather than an
			// exception.
			try
			{
				IPHostEntry iphe = Dns.GetHostByName(domain);
				records = new string[iphe.AddressList.Length];
				for (int k = 0; k < records.Length; k++) 
				{
					records[k] = iphe.AddressList[k].ToString();
				}
			}
			catch
			{
			}
			return records;
		}

		/// <summary>
		/// Gets the MX records for a specific domain
		/// </summary>
		/// <param name="domain">The domain to lookup</param>
		/// <returns>The MX records of the domain in a string array</returns>
		public static string[] GetMxRecords(string domain)
		{			
			string[] records = new string[0];
			try
			{
				DnsLookupLib.DnsLookup dnsLookup = new DnsLookupLib.DnsLookup();
				// Uses the shared DnsLookupLib server list that DnsServers sets.
				DnsAnswer answer = dnsLookup.QueryDnsServer(domain, QueryType.MX);
				MxRecord[] mxrecord = answer.GetMxRecords();
				records = new string[mxrecord.Length];
				for (int k = 0; k < mxrecord.Length; k++)
				{
					records[k] = mxrecord[k].exchange;
				}

			}
			catch
			{
				// A failure partway through the copy returns an empty array, never a partly filled
				// one.
				if (records.Length > 0) records = new string[]{};
			}
			return records;
		}

		/// <summary>
		/// Reverse IP lookup.  
		/// </summary>
		/// <param name="ip">The IP to lookup</param>
		/// <returns>Returns PTR record if succeeds, and empty string if not</returns>
		public static string GetPtrRecord(string ip)
		{
			string records = "";
			try
			{
				IPHostEntry iphe = Dns.GetHostByAddress(IPAddress.Parse(ip));
				// A host name equal to the IP text means no real PTR name was found, so the empty
				// string is returned.
				if (iphe.HostName != ip) 
				{
					records = iphe.HostName;
				}
			}
			catch
			{
			}

			return records;
		}
	}
}
