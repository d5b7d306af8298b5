using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZallaLio.Tests.Servers
{
	// A plain text-protocol client: one command a line, replies read line by line.
	internal sealed class LineClient : IDisposable
	{
		private readonly TcpClient client = new TcpClient();
		private readonly NetworkStream stream;
		private readonly StreamReader reader;

		public LineClient(int port)
		{
			client.Connect(IPAddress.Loopback, port);
			stream = client.GetStream();
			stream.ReadTimeout = 15000;
			reader = new StreamReader(stream, Encoding.ASCII);
		}

		public string ReadLine()
		{
			return reader.ReadLine();
		}

		public void Send(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		public string Command(string line)
		{
			Send(line);
			return ReadLine();
		}

		// SMTP: reads a reply of one or more lines, and returns its last line ("250 OK").
		public string SmtpReply()
		{
			string line = ReadLine();
			while (line != null && line.Length > 3 && line[3] == '-')
				line = ReadLine();
			return line;
		}

		public string Smtp(string line)
		{
			Send(line);
			return SmtpReply();
		}

		// Reads lines up to and including the first one the test says ends the reply.
		public List<string> ReadUntil(Func<string, bool> isLast)
		{
			List<string> lines = new List<string>();
			string line;
			do
			{
				line = ReadLine();
				if (line == null)
					break;
				lines.Add(line);
			} while (!isLast(line));
			return lines;
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}
