namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An entry of an IP access list: one address, or a range written as "low-high".
	/// </summary>
	public class IPAccess
	{
		public string ip;
		public string description = "";
		public IPAccessType type;

		public IPAccess(string ip, IPAccessType type)
		{
			this.ip = ip;
			this.type = type;
		}

		public IPAccess(string ip, string description, IPAccessType type)
			: this(ip, type)
		{
			this.description = description;
		}

		/// <summary>
		/// True if the address is this entry's address or lies in its range.
		/// </summary>
		public bool Matches(string address)
		{
			string entry = ip.Trim(new char[] { ' ', '-' });
			string[] ends = entry.Split('-');
			if (ends.Length == 2)
			{
				try
				{
					return new IPRange(ends[0].Trim(), ends[1].Trim()).CheckIP(address);
				}
				catch
				{
					return false;
				}
			}
			return entry == address.Trim();
		}
	}
}
