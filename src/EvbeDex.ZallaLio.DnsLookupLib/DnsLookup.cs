using System;
using System.Net;
using System.Net.Sockets;

namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// The dns lookup class.  This is the main interface for processing dns lookup requests.
	/// </summary>
	public class DnsLookup
	{
		static int id = 100;

		/// <summary>
		/// Gets the next id used for a dns query.
		/// </summary>
		public static int Id
		{
			get
			{
				if (id >= 65535)
				{
					id = 100;
				}

				return id++;
			}
		}

		/// <summary>
		/// The dns servers to use for lookup requests.
		/// </summary>
		public static string[] dnsServers = new string[0];

		/// <summary>
		/// Whether or not to use the dns cache.
		/// </summary>
		public static bool useDnsCache = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DnsLookup()
		{
		}

		/// <summary>
		/// Queries the dns server for a given name and type.
		/// </summary>
		/// <param name="name">The name to look up.</param>
		/// <param name="type">The type of lookup.</param>
		/// <returns>A dns answer from the lookup request.</returns>
		public DnsAnswer QueryDnsServer(string name, QueryType type)
		{
			DnsQuery query = new DnsQuery();
			query.name = name;
			query.type = type;

			return QueryDnsServer(query);
		}

		/// <summary>
		/// Queries the dns server with a special query.
		/// </summary>
		/// <param name="query">The dns query.</param>
		/// <returns>A dns answer from the lookup request.</returns>
		public DnsAnswer QueryDnsServer(DnsQuery query)
		{
			int id = DnsLookup.Id;

			byte[] queryData = query.GetQueryBytes(id);

			byte[] dnsAnswer = QueryDnsServer(dnsServers[0], queryData);

			return new DnsAnswer(dnsAnswer);
		}

		/// <summary>
		/// Uses a UDP socket to query a dns server.
		/// </summary>
		/// <param name="dnsServerIp">The ip address of the server to query.</param>
		/// <param name="queryData">The raw query data to be fed to the dns server.</param>
		/// <returns>The raw answer data from the dns server.</returns>
		public byte[] QueryDnsServer(string dnsServerIp, byte[] queryData)
		{
			byte[] data = new byte[512];
			try
			{
				IPEndPoint serverEndpoint = new IPEndPoint(IPAddress.Parse(dnsServerIp), 53); // dns port
				Socket dnsServer = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				dnsServer.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 2000);
				dnsServer.SendTo(queryData, serverEndpoint);

				// only accept a reply from the queried server that carries the query id
				byte[] buffer = new byte[data.Length];
				int deadline = Environment.TickCount + 2000;
				while (Environment.TickCount - deadline < 0)
				{
					EndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
					int received = dnsServer.ReceiveFrom(buffer, ref endpoint);

					if (received >= 2 && serverEndpoint.Equals(endpoint) &&
						buffer[0] == queryData[0] && buffer[1] == queryData[1])
					{
						Array.Copy(buffer, data, received);
						break;
					}
				}
			}
			catch { }

			return data;
		}
	}
}
