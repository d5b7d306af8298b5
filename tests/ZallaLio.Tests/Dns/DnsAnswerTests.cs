using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.DnsLookupLib;
using Xunit;

namespace ZallaLio.Tests.Dns
{
	public class DnsAnswerTests
	{
		// A reply built from the query's own bytes: header flags, answer count, then the answers.
		private static byte[] Reply(string name, byte rcode, params KeyValuePair<int, string>[] mx)
		{
			DnsQuery query = new DnsQuery();
			query.name = name;
			query.type = QueryType.MX;
			byte[] q = query.GetQueryBytes(0x1234);
			int questionEnd = 12 + name.Length + 2 + 4;

			List<byte> reply = new List<byte>(q);
			reply.RemoveRange(questionEnd, q.Length - questionEnd);
			reply[2] = 0x81;
			reply[3] = (byte)(0x80 | rcode);
			reply[7] = (byte)mx.Length;
			foreach (KeyValuePair<int, string> record in mx)
			{
				reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 15, 0, 1, 0, 0, 0x0E, 0x10 });
				List<byte> rdata = new List<byte> { (byte)(record.Key >> 8), (byte)record.Key };
				foreach (string label in record.Value.Split('.'))
				{
					rdata.Add((byte)label.Length);
					rdata.AddRange(System.Text.Encoding.ASCII.GetBytes(label));
				}
				rdata.Add(0);
				reply.Add((byte)(rdata.Count >> 8));
				reply.Add((byte)rdata.Count);
				reply.AddRange(rdata);
			}
			return reply.ToArray();
		}

		[Fact]
		public void MxRecordsComeSortedByPreference()
		{
			DnsAnswer answer = new DnsAnswer(Reply("example.test", 0,
				new KeyValuePair<int, string>(20, "mx2.example.test"),
				new KeyValuePair<int, string>(10, "mx1.example.test")));

			MxRecord[] records = answer.GetMxRecords();

			Assert.Equal(0x1234, answer.Header.id);
			Assert.Equal(2, records.Length);
			Assert.Equal("mx1.example.test", records[0].exchange);
			Assert.Equal(10, records[0].preference);
			Assert.Equal("mx2.example.test", records[1].exchange);
		}

		[Fact]
		public void NameErrorReplyThrows()
		{
			DnsAnswer answer = new DnsAnswer(Reply("nowhere.test", 3));

			Exception e = Assert.Throws<Exception>(() => answer.Parse());
			Assert.Equal("NameError", e.Message);
		}

		// A TXT record made of several character-strings, as long SPF or DKIM records are.
		[Fact]
		public void TxtRecordKeepsEveryString()
		{
			DnsQuery query = new DnsQuery();
			query.name = "example.test";
			query.type = QueryType.TXT;
			List<byte> reply = new List<byte>(query.GetQueryBytes(0x1234));
			int questionEnd = 12 + "example.test".Length + 2 + 4;
			reply.RemoveRange(questionEnd, reply.Count - questionEnd);
			reply[2] = 0x81;
			reply[3] = 0x80;
			reply[7] = 1;
			reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 16, 0, 1, 0, 0, 0x0E, 0x10, 0, 16 });
			reply.Add(8);
			reply.AddRange(System.Text.Encoding.ASCII.GetBytes("v=spf1 a"));
			reply.Add(6);
			reply.AddRange(System.Text.Encoding.ASCII.GetBytes(" -all."));

			TxtRecord[] records = new DnsAnswer(reply.ToArray()).GetTxtRecords();

			Assert.Single(records);
			Assert.Equal(new[] { "v=spf1 a", " -all." }, records[0].textArr);
		}
	}
}
