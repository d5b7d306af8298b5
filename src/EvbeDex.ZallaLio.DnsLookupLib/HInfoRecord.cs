namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// The HInfo record class.
	/// </summary>
	public class HInfoRecord
    {
        public string cpu = "";
		public string os = "";

		public HInfoRecord(string cpu, string os)
		{
			this.cpu = cpu;
			this.os = os;
        }
    }
}
