/*
 * Holds the address, protocol number and bitmap that GetWksRecords reads from a WKS answer's data.
 */
namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// WKS record class.
	/// </summary>
	public class WksRecord
    {
        public int ipInt = 0;
		public int ipProtocol = 0;
		public byte[] bitmap = new byte[0];

		private string ip = "";

		/// <summary>
		/// Properly formatted string version.
		/// </summary>
		public string Ip
		{
			get
			{
				if (ip.Length == 0)
				{
					ip = string.Format("{0}.{1}.{2}.{3}",
						(byte)(ipInt >> 24), (byte)(ipInt >> 16), (byte)(ipInt >> 8), (byte)(ipInt));
				}

				return ip;
			}
		}

		public WksRecord(int ipInt, int ipProtocol, byte[] bitmap)
		{
			this.ipInt = ipInt;
			this.ipProtocol = ipProtocol;
			this.bitmap = bitmap;
		}
    }
}
