namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// A record class.
	/// </summary>
	public class ARecord
	{
		private string ip = "";
		public int ipInt = 0;

		/// <summary>
		/// The dots ip address version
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

		/// <summary>
		/// Constructor.
		/// </summary>
		public ARecord(int ipInt)
		{
			this.ipInt = ipInt;
		}
	}
}
