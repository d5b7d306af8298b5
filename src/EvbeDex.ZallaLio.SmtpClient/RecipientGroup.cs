/*
 * Holds one lower-cased domain with its recipients and looks up its MX and A records on first
 * read, keeping each array. The static option picks the MX resolver. A records come from a system
 * DNS resolve, with the first address turned into a single record that has only its IP set.
 */
using System;
using System.Collections;
using System.Net;

namespace EvbeDex.ZallaLio.SmtpClient
{
	public enum DnsLookupOption{Dart, Microsoft, EvbeDex};
	
	public class RecipientGroup
	{
		/// <summary>
		/// Static, so the choice applies to every group in the process. Dart, EvbeDex and any
		/// unknown value all use MXLookupDart.
		/// </summary>
		public static DnsLookupOption dnsLookupType = DnsLookupOption.Dart;
		public ArrayList recipientList = new ArrayList();
		public string domain = "";
		
		public MXRecord[] MxRecords
		{
			get
			{
				// If the resolver returns null, nothing is kept and the next read looks up again;
				// an empty array is kept.
				if (mxRecords == null)
				{
					switch(dnsLookupType)
					{
						case DnsLookupOption.Dart:		mxRecords = MXLookupDart.GetMXRecords(domain); break;
						case DnsLookupOption.EvbeDex:mxRecords = MXLookupDart.GetMXRecords(domain); break;
						case DnsLookupOption.Microsoft:	mxRecords = MXLookupBackup.GetMXRecords(domain); break;
						default:  						mxRecords = MXLookupDart.GetMXRecords(domain); break;
					}
				}
				return mxRecords;
			}
		}

		public MXRecord[] ARecords
		{
			get
			{
				if (aRecords == null)
				{
					aRecords = GetARecord(domain);
				}
				return aRecords;
			}
		}
		
		private MXRecord[] mxRecords = null;
		private MXRecord[] aRecords = null;
		
		public RecipientGroup(string domain)
		{
			this.domain = domain.ToLower();
		}
		
		private MXRecord[] GetARecord(string domainName)
		{
			string ip = ResolveDns(domainName);
			string[] parts = ip.Split('.');
			// An address without four dot-separated parts, such as the empty string from a failed
			// resolve, gives an empty array, which is then kept.
			if (parts.Length >= 4)
			{
				MXRecord mxr = new MXRecord();

				MXRecord[] records = new MXRecord[1];
				mxr = new MXRecord();
				mxr.IP = ip;
						
				records[0] = mxr;
				return records;

			}
			return new MXRecord[0];
		}
		
		private string ResolveDns(string domainName)
		{
			// A blank name skips resolution; any resolve exception is swallowed and yields an
			// empty string.
			if (domainName.Length == 0)
				return "";
			try
			{
				System.Net.IPHostEntry ihe = System.Net.Dns.Resolve(domainName);
				if (ihe.AddressList.Length > 0)
					return ihe.AddressList[0].ToString();
			}
			catch {}
			return "";
		}

	}
}
