using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The addresses (single IPs or "low-high" ranges) that may send through SMTP without
	/// authenticating.
	/// </summary>
	public class SmtpAuthBypassManager
	{
		private readonly List<IPAccess> entries = new List<IPAccess>();

		public void Add(string address)
		{
			lock (entries)
				entries.Add(new IPAccess(address, IPAccessType.WhiteList));
		}

		/// <summary>
		/// True if the connecting IP is on the bypass list.
		/// </summary>
		public bool Check(string ip)
		{
			lock (entries)
			{
				foreach (IPAccess entry in entries)
				{
					if (entry.Matches(ip))
						return true;
				}
			}
			return false;
		}
	}
}
