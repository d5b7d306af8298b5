/*
 * Stores what GetSoaRecords reads from SOA data: two domain names, then five 32-bit values, serial
 * and minimum kept unsigned and the other three signed.
 */
namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Soa record class.
	/// </summary>
	public class SoaRecord
    {
        public string mName = "";
		public string rName = "";

		public uint serial = 0;
		public int refresh = 0;
		public int retry = 0;
		public int expire = 0;
		public uint minimum = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SoaRecord(string mName, string rName, uint serial, int refresh, int retry, int expire, uint minimum)
		{
			this.mName = mName;
			this.rName = rName;
			this.serial = serial;
			this.refresh = refresh;
			this.retry = retry;
			this.expire = expire;
			this.minimum = minimum;
		}
	}
}
