/*
 * Represents one recipient address, trimmed and lower-cased, whose domain is the text after the
 * last '@', or the whole address without one, computed on first read and kept. Sorting compares
 * domains, so a sorted list groups recipients by domain.
 */
using System;

namespace EvbeDex.ZallaLio.SmtpClient
{
	
	public class Recipient : System.IComparable // Used for sorting
	{
		public string address = null;
		public string Domain
		{
			get
			{
				// An empty field means not computed yet; an address ending in '@' yields an empty
				// domain, which is recomputed on every read.
				if (domain.Length == 0)
					domain = StripDomain(address);
				return domain;
			}
		}
		public string srsDomain = "";
		public bool srs = false;
		public SmtpRecipientResult result = new SmtpRecipientResult();
		private string domain = "";
					
		public Recipient(string address)
		{
			this.address = address.Trim().ToLower();
		}

		public Recipient(string address, string srsDomain, bool srs)
		{
			this.address = address.Trim().ToLower();
			this.srsDomain = srsDomain.Trim().ToLower();
			this.srs = srs;
		}

		public override string ToString()
		{
			return address;
		}
			
		//=========================================
		//
		//	Private Methods
		//
		//=========================================

		private static string StripDomain(string email)
		{
			int i = email.LastIndexOf('@');
			if (i != -1)
				return email.Substring(i + 1);
			return email;
		}
		
		#region IComparable Members

		public int CompareTo(object obj)
		{
			return Domain.CompareTo(((Recipient)obj).Domain);
		}

		#endregion
	}
}
