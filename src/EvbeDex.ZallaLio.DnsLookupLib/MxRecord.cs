using System;
using System.Net;

namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// The MX record class.
	/// </summary>
	public class MxRecord : IComparable
	{
		public int preference = 0;
		public string exchange = "";
		private string ip = "";

		/// <summary>
		/// The ip address of the mail exchange.
		/// </summary>
		public string IP
		{
			get
			{
				if (ip.Length == 0)
				{
					try
					{
						IPHostEntry hostEntry = Dns.Resolve(exchange);

						if (hostEntry.AddressList.Length > 0)
						{
							ip = hostEntry.AddressList[0].ToString();
						}
					}
					catch { }
				}

				return ip;
			}

			set
			{
				ip = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public MxRecord(string exchange, int preference)
		{
			this.exchange = exchange;
			this.preference = preference;
		}

		/// <summary>
		/// Compares one object to another.
		/// </summary>
		/// <param name="obj">The object to compare to.</param>
		/// <returns>The comparison value.</returns>
		public int CompareTo(object obj)
		{
			MxRecord mx = (MxRecord)obj;
			return this.preference - mx.preference;
		}
	}
}
