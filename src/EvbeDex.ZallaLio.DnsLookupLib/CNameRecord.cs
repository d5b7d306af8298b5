namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Special name record class.
	/// </summary>
	public class CNameRecord
	{
		public string domainName = "";

		public CNameRecord(string domainName)
		{
			this.domainName = domainName;
		}
	}
}
