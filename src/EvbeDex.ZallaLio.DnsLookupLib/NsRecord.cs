namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Name server record class.
	/// </summary>
	public class NsRecord
	{
		public string domainName = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		public NsRecord(string domainName)
		{
			this.domainName = domainName;
		}
	}
}
