using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZallaLio.Tests.EvbeDex
{
	// A name server on 127.0.0.1:53 (the port DnsLookupLib asks) answering A, MX and TXT
	// questions from its tables; any other name gets an empty answer.
	public sealed class FakeDnsServer : IDisposable
	{
		public readonly Dictionary<string, List<KeyValuePair<int, string>>> Mx = new Dictionary<string, List<KeyValuePair<int, string>>>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, string> A = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, string> Txt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly UdpClient udp;
		private readonly Thread thread;

		public FakeDnsServer()
		{
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 53));
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
					byte[] query = udp.Receive(ref client);
					byte[] reply = Answer(query);
					udp.Send(reply, reply.Length, client);
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private byte[] Answer(byte[] query)
		{
			int pos = 12;
			List<string> labels = new List<string>();
			while (query[pos] != 0)
			{
				labels.Add(Encoding.ASCII.GetString(query, pos + 1, query[pos]));
				pos += query[pos] + 1;
			}
			string name = string.Join(".", labels);
			int type = query[pos + 2];
			int questionEnd = pos + 5;

			List<byte[]> answers = new List<byte[]>();
			if (type == 15 && Mx.ContainsKey(name))
				foreach (KeyValuePair<int, string> mx in Mx[name])
				{
					List<byte> rdata = new List<byte> { (byte)(mx.Key >> 8), (byte)mx.Key };
					rdata.AddRange(EncodeName(mx.Value));
					answers.Add(rdata.ToArray());
				}
			if (type == 1 && A.ContainsKey(name))
				answers.Add(IPAddress.Parse(A[name]).GetAddressBytes());
			if (type == 16 && Txt.ContainsKey(name))
			{
				byte[] text = Encoding.ASCII.GetBytes(Txt[name]);
				List<byte> rdata = new List<byte> { (byte)text.Length };
				rdata.AddRange(text);
				answers.Add(rdata.ToArray());
			}

			List<byte> reply = new List<byte>();
			for (int i = 0; i < questionEnd; i++)
				reply.Add(query[i]);
			reply[2] = 0x81;
			reply[3] = 0x80;
			reply[6] = 0;
			reply[7] = (byte)answers.Count;
			foreach (byte[] rdata in answers)
			{
				reply.AddRange(new byte[] { 0xC0, 0x0C, 0, (byte)type, 0, 1, 0, 0, 0x0E, 0x10, (byte)(rdata.Length >> 8), (byte)rdata.Length });
				reply.AddRange(rdata);
			}
			return reply.ToArray();
		}

		private static byte[] EncodeName(string name)
		{
			List<byte> bytes = new List<byte>();
			foreach (string label in name.Split('.'))
			{
				bytes.Add((byte)label.Length);
				bytes.AddRange(Encoding.ASCII.GetBytes(label));
			}
			bytes.Add(0);
			return bytes.ToArray();
		}

		public void Dispose()
		{
			udp.Close();
		}
	}
}
