namespace EvbeDex.ZallaLio.MailStore
{
	using System;

	/// <summary>The IPRange object.</summary>
    public class IPRange
    {
		private int[] ipLowArr = new int[4];
		private string ipLow = "";
		private int[] ipHighArr = new int[4];
		private string ipHigh = "";

		/// <summary>Contructor.</summary>
		public IPRange(string ipLow, string ipHigh)
		{
			this.ipLow = ipLow;
			this.ipHigh = ipHigh;
			string[] ipLowTmpArr = ipLow.Split('.');
			string[] ipHighTmpArr = ipHigh.Split('.');

			// Both ends must have exactly four dot-separated parts, and any parse failure is
			// thrown again as the same generic message.
			if(ipLowTmpArr.Length != 4 || ipHighTmpArr.Length != 4)
				throw new Exception("Invalid ip address");

			try
			{
				for(int i = 0; i < 4; i++)
				{
					ipLowArr[i] = Convert.ToInt32(ipLowTmpArr[i]);
					ipHighArr[i] = Convert.ToInt32(ipHighTmpArr[i]);
				}
			}
			catch{throw new Exception("Invalid ip address");}
		}

		/// <summary>The low and the high end of the range, as given.</summary>
		public string IpAddressLow { get { return ipLow; } }
		public string IpAddressHigh { get { return ipHigh; } }

		/// <summary>Returns a string representation of the IPRange.</summary>
        /// <returns>String representation of the IPRange.</returns>
		public override string ToString()
		{
			return ipLow + " to " + ipHigh;
		}

		/// <summary>Check to see if the IP passed in as a string is within the range.</summary>
        /// <param name="ip">The ip address to check as a string.</param>
        /// <returns>True if the ip address is within the range.</returns>
		public bool CheckIP(string ip)
		{
			string[] ipCheckTmpArr = ip.Split('.');
			int[] ipCheckArr = new int[4];

			if(ipCheckTmpArr.Length != 4)
				return false;

			try
			{
				for(int i = 0; i < 4; i++)
				{
					ipCheckArr[i] = Convert.ToInt32(ipCheckTmpArr[i]);
				}
			}
			catch{return false;}
			// Octets are not range-checked, so a value such as 300 is accepted and compared with
			// the same weighting.
			return this.CheckIP(ipCheckArr);
		}

		/// <summary>Check to see if the IP passed in as an int array is within the range.</summary>
        /// <param name="ipCheckArr">The ip address to check as an int array.</param>
        /// <returns>True if the ip address is within the range.</returns>
        public bool CheckIP(int[] ipCheckArr)
        {
			if(ipCheckArr.Length != 4)
				return false;

			long ipLow = this.ipLowArr[0];
			long ipHigh = this.ipHighArr[0];
			long ipCheck = ipCheckArr[0];
			for(int i = 1; i < 4; i++)
			{
				ipLow *= 1000;
				ipLow += this.ipLowArr[i];
				
				ipHigh *= 1000;
				ipHigh += this.ipHighArr[i];

				ipCheck *= 1000;
				ipCheck += ipCheckArr[i];
			}
			if(ipCheck >= ipLow && ipCheck <= ipHigh)
				return true;
			return false;
		}
	}
}
