using System;

namespace ZallaLio.Config.Spam
{
	[Serializable]
	public class Ip4rLookup : SpamCheck
	{
		/// <summary>
		/// Stores whether the lookup is URI-BL
		/// </summary>
		public bool isURIBL = false;
		
		
		/// <summary>
		/// The domain that the lookup is performed on
		/// </summary>
		public string lookupDomain = "";

		/// <summary>
		/// The IP address that is required on a match
		/// </summary>
		public string requiredIP = "127.0.0.2";

		/// <summary>
		/// Whether a match is required
		/// </summary>
		public bool requireLookupMatch = false;

		/// <summary>
		/// Whether to use bitmap lookups
		/// </summary>
		public bool useBitmap = false;

		/// <summary>
		/// URIBL only: the most weight the lookup adds to one message, however many of its links
		/// are listed (0: no limit)
		/// </summary>
		public int maxWeight = 0;

		/// <summary>
		/// Constructs an empty Ip4rLookup
		/// </summary>
		public Ip4rLookup()
			: base()
		{

		}

		/// <summary>
		/// Construct an Ip4rLookup setting all appropriate values
		/// </summary>
		/// <param name="name"></param>
		/// <param name="lookupDomain"></param>
		/// <param name="description"></param>
		/// <param name="requiredIP"></param>
		/// <param name="requireLookupMatch"></param>
		public Ip4rLookup(string name, string lookupDomain, string description, string requiredIP, bool requireLookupMatch)
			: base(name, description)
		{
			this.requiredIP = requiredIP;
			this.requireLookupMatch = requireLookupMatch;
			this.lookupDomain = lookupDomain;
		}

		/// <summary>
		/// Checks a bitmap value and sees if it requires a reject
		/// </summary>
		/// <param name="ipFromDns">The IP from DNS lookup</param>
		/// <returns>Whether to reject or not</returns>
		public bool CheckBitMapValue(string ipFromDns)
		{
			// Any parse failure, including a null argument, is treated as no reject.
			try
			{
				string[] quarters = ipFromDns.Split('.');
				if (quarters.Length != 4)
					return false;

				int ipValue = Int32.Parse(quarters[3]);

				quarters = requiredIP.Split('.');
				if (quarters.Length != 4)
					return false;

				int requiredIPInt = Int32.Parse(quarters[3]);

				return (ipValue & requiredIPInt) > 0;
			}
			catch 
			{
				return false;
			}
		}



		public string RequiredIP { get { return requiredIP; } set { requiredIP = value; } }
	}
}
