/*
 * Turns a raw DNS response packet into header fields, resource record entries and typed record
 * objects. Parsing is lazy: the first read of Header, Queries, Answers, NameServers or
 * AddtlRecords calls Parse. Parse reads the 12-byte header through DnsHeader.Parse, then walks the
 * four record sections in packet order, each starting where the last ended. Records keep only an
 * offset and length into the packet, so each Get*Records method returns to the first packet's
 * bytes, filters Answers by type and decodes that record's data, reading names through GetName.
 */
using System;
using System.Text;

namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// An answer class from a dns lookup query. 
	/// </summary>
	public class DnsAnswer
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DnsAnswer(byte[][] packets)
		{
			this.packets = packets;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DnsAnswer(byte[] packet)
		{
			// Wraps the single packet so that packets[0], the only packet Parse and the record
			// getters read, is this one.
			packets = new byte[1][];
			packets[0] = packet;
		}

		/// <summary>
		/// Header information about the answer.
		/// </summary>
		public DnsHeader Header
		{
			get
			{
				// A null header means Parse has not run yet; every section property uses the same
				// test, so whichever is read first parses the whole packet.
				if (header == null)
				{
					Parse();
				}

				return header;
			}
		}

		/// <summary>
		/// The queries that are associated with this answer.
		/// </summary>
		public ResourceRecord[] Queries
		{
			get
			{
				if (header == null)
				{
					Parse();
				}

				return queries;
			}
		}

		/// <summary>
		/// The answer resource records.
		/// </summary>
		public ResourceRecord[] Answers
		{
			get
			{
				if (header == null)
				{
					Parse();
				}

				return answers;
			}
		}

		/// <summary>
		/// The nameserver resource records.
		/// </summary>
		public ResourceRecord[] NameServers
		{
			get
			{
				if (header == null)
				{
					Parse();
				}

				return nameServers;
			}
		}

		/// <summary>
		/// The additional resource records.
		/// </summary>
		public ResourceRecord[] AddtlRecords
		{
			get
			{
				if (header == null)
				{
					Parse();
				}

				return addtlRecords;
			}
		}


		/// <summary>
		/// Parses the dns answer data.
		/// </summary>
		public void Parse()
		{
			byte[] data = packets[0];
			// Sections begin right after the fixed 12-byte header.
			int index = 12;

			header = DnsHeader.Parse(data);

			// Any nonzero response code, e.g. NameError (3), is raised as an exception carrying
			// the enum name, before any record is read.
			if (header.responseCode != DnsResponseCode.NoError)
			{
				throw new Exception(header.responseCode.ToString());
			}

			// The order matters because each call starts at the offset the previous one returned;
			// query entries are read without TTL or data fields.
			index = GetResourceRecords(data, index, header.queryCount, true, out queries);
			index = GetResourceRecords(data, index, header.answerCount, false, out answers);
			index = GetResourceRecords(data, index, header.nameServerCount, false, out nameServers);
			index = GetResourceRecords(data, index, header.addtlRecordsCount, false, out addtlRecords);
		}

		/// <summary>
		/// Gets the cname records from the answer fields.
		/// </summary>
		/// <returns>An array of CNameRecord objects.</returns>
		public CNameRecord[] GetCNameRecords()
		{
			System.Collections.ArrayList cnameRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index;
			string name;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.CName)
				{
					index = rr.rDataIndex;

					GetName(data, index, 0, out name);

					cnameRecords.Add(new CNameRecord(name));
				}
			}

			return (CNameRecord[])cnameRecords.ToArray(typeof(CNameRecord));
		}

		/// <summary>
		/// Gets the hinfo records from the answer fields.
		/// </summary>
		/// <returns>An array of HInfoRecord objects.</returns>
		public HInfoRecord[] GetHInfoRecords()
		{
			System.Collections.ArrayList hinfoRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			byte[] charString;
			int index;
			string cpu = "";
			string os = "";

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.HINFO)
				{
					index = rr.rDataIndex;

					// HINFO data is two strings, each led by a length byte: CPU first, then OS.
					charString = new byte[data[index]];
					Array.Copy(data, index + 1, charString, 0, data[index]);
					cpu = Encoding.ASCII.GetString(charString);

					index += data[index] + 1;

					charString = new byte[data[index]];
					Array.Copy(data, index + 1, charString, 0, data[index]);
					os = Encoding.ASCII.GetString(charString);

					hinfoRecords.Add(new HInfoRecord(cpu, os));
				}
			}

			return (HInfoRecord[])hinfoRecords.ToArray(typeof(HInfoRecord));
		}

		/// <summary>
		/// Gets the mx records from the answer fields.
		/// </summary>
		/// <returns>An array of MxRecord objects sorted by preference.</returns>
		public MxRecord[] GetMxRecords()
		{
			System.Collections.ArrayList mxRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index, pref;
			string exch;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.MX)
				{
					index = rr.rDataIndex;

					// MX data starts with a 16-bit preference; the exchange name begins two bytes
					// later.
					pref = Get16bitInt(data, index);

					GetName(data, index + 2, 0, out exch);

					mxRecords.Add(new MxRecord(exch, pref));
				}
			}

			// ArrayList.Sort uses MxRecord.CompareTo, so lower preference comes first: preferences
			// 20 and 10 come out as 10, 20.
			mxRecords.Sort();

			return (MxRecord[])mxRecords.ToArray(typeof(MxRecord));
		}

		/// <summary>
		/// Gets the ns records from the answer fields.
		/// </summary>
		/// <returns>An array of NsRecord objects.</returns>
		public NsRecord[] GetNsRecords()
		{
			System.Collections.ArrayList nsRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index;
			string name;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.NS)
				{
					index = rr.rDataIndex;

					GetName(data, index, 0, out name);

					nsRecords.Add(new NsRecord(name));
				}
			}

			return (NsRecord[])nsRecords.ToArray(typeof(NsRecord));
		}

		/// <summary>
		/// Gets the ptr records from the answer fields.
		/// </summary>
		/// <returns>An array of PtrRecord objects.</returns>
		public PtrRecord[] GetPtrRecords()
		{
			System.Collections.ArrayList addrRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index;
			string name;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.PTR)
				{
					index = rr.rDataIndex;

					GetName(data, index, 0, out name);

					addrRecords.Add(new PtrRecord(name));
				}
			}

			return (PtrRecord[])addrRecords.ToArray(typeof(PtrRecord));
		}

		/// <summary>
		/// Gets the soa records from the answer fields.
		/// </summary>
		/// <returns>An array of SoaRecord objects.</returns>
		public SoaRecord[] GetSoaRecords()
		{
			System.Collections.ArrayList soaRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index, refresh, retry, expire;
			uint serial, minimum;
			string mName, rName;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.SOA)
				{
					index = rr.rDataIndex;

					// GetName returns the offset just past the name as written here, which for a
					// compressed name is right after its two pointer bytes, so the 32-bit fields
					// follow rName directly.
					index = GetName(data, index, 0, out mName);
					index = GetName(data, index, 0, out rName);

					// Each field is 4 bytes, hence the steps; serial and minimum are read
					// unsigned, the three timers signed.
					serial = GetUInt(data, index);
					index += 4;
					refresh = GetInt(data, index);
					index += 4;
					retry = GetInt(data, index);
					index += 4;
					expire = GetInt(data, index);
					index += 4;
					minimum = GetUInt(data, index);
					index += 4;

					soaRecords.Add(new SoaRecord(mName, rName, serial, refresh, retry, expire, minimum));
				}
			}

			return (SoaRecord[])soaRecords.ToArray(typeof(SoaRecord));
		}

		/// <summary>
		/// Gets the txt records from the answer fields.
		/// </summary>
		/// <returns>An array of TxtRecord objects.</returns>
		public TxtRecord[] GetTxtRecords()
		{
			System.Collections.ArrayList txtRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			byte[] charStr;
			int index, length;
			System.Collections.ArrayList charStrArr = new System.Collections.ArrayList();

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.TXT)
				{
					index = rr.rDataIndex;

					length = data[index];
					charStrArr.Clear();

					// TXT data is a run of length-prefixed strings filling rDataLength bytes; data
					// 03 'a' 'b' 'c' 01 'x' (length 6) yields ["abc", "x"].
					while (index < rr.rDataIndex + rr.rDataLength)
					{
						length = data[index++];
						charStr = new byte[length];
						Array.Copy(data, index, charStr, 0, length);
						index += length;

						charStrArr.Add(Encoding.ASCII.GetString(charStr));
					}

					txtRecords.Add(new TxtRecord((string[])charStrArr.ToArray(typeof(string))));
				}
			}

			return (TxtRecord[])txtRecords.ToArray(typeof(TxtRecord));
		}

		/// <summary>
		/// Gets the a records from the answer fields.
		/// </summary>
		/// <returns>An array of ARecord objects.</returns>
		public ARecord[] GetARecords()
		{
			System.Collections.ArrayList aRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			int index, ipInt;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.A)
				{
					index = rr.rDataIndex;

					ipInt = GetInt(data, index);

					aRecords.Add(new ARecord(ipInt));
				}
			}

			return (ARecord[])aRecords.ToArray(typeof(ARecord));
		}

		/// <summary>
		/// Gets the wks records from the answer fields.
		/// </summary>
		/// <returns>An array of WksRecord objects.</returns>
		public WksRecord[] GetWksRecords()
		{
			System.Collections.ArrayList wksRecords = new System.Collections.ArrayList();

			byte[] data = packets[0];
			byte[] bitmap;
			int index, ipInt, prot;

			foreach (ResourceRecord rr in Answers)
			{
				if (rr.type == ResourceRecordType.WKS)
				{
					index = rr.rDataIndex;

					ipInt = GetInt(data, index);

					// WKS data: 4 address bytes, one protocol byte, then a bitmap filling the
					// remaining rDataLength - 5 bytes.
					prot = data[index + 4];

					index += 5;

					bitmap = new byte[rr.rDataLength - 5];
					Array.Copy(data, index, bitmap, 0, rr.rDataLength - 5);

					wksRecords.Add(new WksRecord(ipInt, prot, bitmap));
				}
			}

			return (WksRecord[])wksRecords.ToArray(typeof(WksRecord));
		}

		/// <summary>
		/// Reads count consecutive records from index and returns the offset after the last; a
		/// count of 0 gives an empty array and leaves index unchanged.
		/// </summary>
		int GetResourceRecords(byte[] data, int index, int count, bool query, out ResourceRecord[] resourceRecords)
		{
			System.Collections.ArrayList rrList = new System.Collections.ArrayList();
			ResourceRecord rr;

			for (int i = 0; i < count; i++)
			{
				index = GetResourceRecord(data, index, query, out rr);
				rrList.Add(rr);
			}

			resourceRecords = (ResourceRecord[])rrList.ToArray(typeof(ResourceRecord));

			return index;
		}

		/// <summary>
		/// With a name ending at offset n, type sits at n..n+1 and class at n+2..n+3; query entries
		/// stop there. Others continue with TTL at n+4..n+7, data length at n+8..n+9 and data from
		/// n+10, which is skipped so the result points at the next record.
		/// </summary>
		int GetResourceRecord(byte[] data, int index, bool query, out ResourceRecord resourceRecord)
		{
			resourceRecord = new ResourceRecord();

			string name = "";

			index = GetName(data, index, 0, out name);

			int type = data[index++] << 8;
			type += data[index++];

			int classification = data[index++] << 8;
			classification += data[index++];

			resourceRecord.name = name;
			resourceRecord.type = (ResourceRecordType)type;
			resourceRecord.classification = (DnsClass)classification;

			if (query)
			{
				return index;
			}

			int ttl = data[index++] << 24;
			ttl += data[index++] << 16;
			ttl += data[index++] << 8;
			ttl += data[index++];

			int rDataLength = data[index++] << 8;
			rDataLength += data[index++];

			int rDataIndex = index;

			index += rDataLength;

			resourceRecord.ttl = ttl;
			resourceRecord.rDataLength = rDataLength;
			resourceRecord.rDataIndex = rDataIndex;

			return index;
		}

		/// <summary>
		/// Builds a dotted name from length-prefixed labels ended by a zero byte and returns the
		/// offset after it. A length byte with both top bits set is a compression pointer: its low
		/// 6 bits and the next byte form a packet offset (C0 0C points to 12), where the rest of
		/// the name is read recursively; more than 10 nested pointers throws.
		/// </summary>
		int GetName(byte[] data, int index, int depth, out string name)
		{
			name = "";

			if (depth > 10)
			{
				throw new Exception("Resursive depth for extracting an rr name has been exceeded.");
			}

			string finalName;
			int length = data[index++];

			while (length != 0)
			{
				if ((length & 0xc0) == 0xc0)
				{
					int newLoc = (length & 0x3f) << 8;
					newLoc += data[index++];

					GetName(data, newLoc, depth + 1, out finalName);

					name += finalName;

					return index;
				}

				finalName = Encoding.ASCII.GetString(data, index, length);

				index += length;

				length = data[index++];

				// A dot is added only when another label or pointer follows, so the name never
				// ends with a dot.
				name += (length > 0) ? finalName + "." : finalName;
			}

			return index;
		}

		/// <summary>
		/// Big-endian read kept unsigned, so FF FF FF FF gives 4294967295 where GetInt gives -1.
		/// </summary>
		uint GetUInt(byte[] data, int index)
		{
			uint i = (uint)data[index++] << 24;
			i += (uint)data[index++] << 16;
			i += (uint)data[index++] << 8;
			i += data[index++];

			return i;
		}

		int GetInt(byte[] data, int index)
		{
			int i = data[index++] << 24;
			i += data[index++] << 16;
			i += data[index++] << 8;
			i += data[index++];

			return i;
		}

		/// <summary>
		/// Big-endian 16-bit read: 00 0A gives 10.
		/// </summary>
		int Get16bitInt(byte[] data, int index)
		{
			int i = data[index++] << 8;
			i += data[index++];

			return i;
		}

		private DnsHeader header = null;
		private ResourceRecord[] queries = null;
		private ResourceRecord[] answers = null;
		private ResourceRecord[] nameServers = null;
		private ResourceRecord[] addtlRecords = null;
		private byte[][] packets = null;
	}
}
