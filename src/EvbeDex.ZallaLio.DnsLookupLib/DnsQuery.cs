using System;
using System.Text;

namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Dns query class.  Basically a name, query type and class.
	/// </summary>
	public class DnsQuery
	{
		public string name = "";
		public QueryType type = QueryType.A;
		public DnsClass _class = DnsClass.IN;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DnsQuery()
		{
		}

		/// <summary>
		/// Creates the byte array that can be fed to a dns server to query.
		/// </summary>
		/// <param name="id">The id of the query.</param>
		/// <returns>A byte array of a formatted dns query to be fed to a dns server</returns>
		public byte[] GetQueryBytes(int id)
		{
			string[] queries = name.Split('.');

			DnsHeader header = new DnsHeader();
			byte[] headerBytes = DnsHeader.GetStandardQueryHeaderBytes(id, 1);
			byte[] bytes = new byte[512];
			byte[] nameBytes;

			int i = 0;
			headerBytes.CopyTo(bytes, i);
			i += headerBytes.Length;

			for (int j = 0; j < queries.Length; j++)
			{
				bytes[i++] = (byte)queries[j].Length;

				nameBytes = Encoding.ASCII.GetBytes(queries[j]);
				nameBytes.CopyTo(bytes, i);
				i += nameBytes.Length;
			}

			bytes[i++] = 0;		//end name
			bytes[i++] = 0x00;	//type
			bytes[i++] = (byte)type;

			bytes[i++] = 0x00;	//class
			bytes[i++] = (byte)_class;

			Array.Resize(ref bytes, i);
			return bytes;
		}

		public static byte[] GetMXQueryBytes(int id, string domainName)
		{
			string[] queries = domainName.Split('.');

			byte[] headerBytes = DnsHeader.GetStandardQueryHeaderBytes(id, 1);
			byte[] bytes = new byte[512];
			byte[] nameBytes;

			int i = 0;
			headerBytes.CopyTo(bytes, i);
			i += headerBytes.Length;

			for (int j = 0; j < queries.Length; j++)
			{
				bytes[i++] = (byte)queries[j].Length;

				nameBytes = Encoding.ASCII.GetBytes(queries[j]);
				nameBytes.CopyTo(bytes, i);
				i += nameBytes.Length;
			}

			bytes[i++] = 0;		//end name
			bytes[i++] = 0x00;	//type
			bytes[i++] = 0x0f;

			bytes[i++] = 0x00;	//class
			bytes[i++] = 0x01;

			return bytes;
		}
	}
}
