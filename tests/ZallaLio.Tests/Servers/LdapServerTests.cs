using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.LDAP;
using Xunit;

namespace ZallaLio.Tests.Servers
{
	// The LDAP listener as MailServer.LDAP_StartServer builds it, on 127.0.0.1 and a free port,
	// spoken to in BER (RFC 4511).
	[Collection("Servers")]
	public class LdapServerTests : IDisposable
	{
		private readonly ServerStore store;
		private readonly LDAPServer server;
		private readonly int port = ServerStore.FreePort();

		public LdapServerTests(ServerStore store)
		{
			this.store = store;
			GlobalSettings settings = store.Mailman.settings;
			string logPath = Path.Combine(settings.PathSettings.logPath, "ldapLog.log");
			ServerSettings serverSettings = new ServerSettings();
			serverSettings.Name = "ldap";
			serverSettings.MaxSockets = -1;
			serverSettings.LogFilePath = logPath;
			serverSettings.SetLogging(true, (global::ZallaLio.Config.Logging.LogLevels)settings.LogSettings.LDAP_LogLevel, logPath, true, 10);
			serverSettings.CommandTimeoutInSeconds = settings.LDAPSettings.LDAP_CommandIdleTimeout;
			serverSettings.SessionTimeoutInSeconds = settings.LDAPSettings.LDAP_SessionIdleTimeout;

			server = new LDAPServer(serverSettings);
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			ServerStore.WaitUntil(() => server.IsRunning);
		}

		// One BER element: tag, definite length (short or long form), content.
		private static byte[] Tlv(byte tag, params byte[][] parts)
		{
			byte[] content = parts.SelectMany(p => p).ToArray();
			List<byte> element = new List<byte> { tag };
			if (content.Length < 0x80)
				element.Add((byte)content.Length);
			else
				element.AddRange(new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length });
			element.AddRange(content);
			return element.ToArray();
		}

		private static byte[] Text(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		private static byte[] Bind(int id, string name, string password)
		{
			return Tlv(0x30, Tlv(0x02, new byte[] { (byte)id }),
				Tlv(0x60, Tlv(0x02, new byte[] { 3 }), Tlv(0x04, Text(name)), Tlv(0x80, Text(password))));
		}

		// Search of the global address book (empty base) with the given filter.
		private static byte[] Search(int id, byte[] filter)
		{
			return Tlv(0x30, Tlv(0x02, new byte[] { (byte)id }),
				Tlv(0x63, Tlv(0x04), Tlv(0x0a, new byte[] { 2 }), Tlv(0x0a, new byte[] { 0 }),
					Tlv(0x02, new byte[] { 0 }), Tlv(0x02, new byte[] { 0 }), Tlv(0x01, new byte[] { 0 }),
					filter, Tlv(0x30)));
		}

		// Binds as alice on a new connection.
		private NetworkStream Connect(TcpClient client)
		{
			client.Connect(IPAddress.Loopback, port);
			NetworkStream stream = client.GetStream();
			stream.ReadTimeout = 15000;
			byte[] bind = Bind(1, "alice@" + ServerStore.Domain, "alice-pw");
			stream.Write(bind, 0, bind.Length);
			Assert.Equal(0, ResultCode(ReadUntil(stream, 0x61).Single()));
			return stream;
		}

		// Sends a search with the filter and gives the users (of the five in the store) that it
		// returns.
		private static string[] Found(NetworkStream stream, int id, byte[] filter)
		{
			byte[] search = Search(id, filter);
			stream.Write(search, 0, search.Length);
			List<byte[]> replies = ReadUntil(stream, 0x65);
			Assert.Equal(0, ResultCode(replies.Last()));
			string entries = Encoding.UTF8.GetString(replies.Take(replies.Count - 1).SelectMany(m => m).ToArray());
			return new[] { "alice", "bob", "carol", "paul", "ivy" }.Where(u => entries.Contains(u + "@" + ServerStore.Domain)).ToArray();
		}

		private static byte[] EqualityFilter(string attribute, string value)
		{
			return Tlv(0xa3, Tlv(0x04, Text(attribute)), Tlv(0x04, Text(value)));
		}

		// Reads whole LDAPMessages until one with the given protocolOp tag arrives.
		private static List<byte[]> ReadUntil(NetworkStream stream, byte opTag)
		{
			List<byte[]> messages = new List<byte[]>();
			while (true)
			{
				byte[] head = ReadExactly(stream, 2);
				int length = head[1];
				if ((length & 0x80) != 0)
				{
					byte[] lengthBytes = ReadExactly(stream, length & 0x7F);
					length = lengthBytes.Aggregate(0, (a, b) => (a << 8) | b);
				}
				byte[] body = ReadExactly(stream, length);
				messages.Add(body);
				// body: messageID (02 len id), then the protocolOp tag.
				if (body[2 + body[1]] == opTag)
					return messages;
			}
		}

		private static byte[] ReadExactly(NetworkStream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0; read < count; )
			{
				int n = stream.Read(buffer, read, count - read);
				Assert.True(n > 0, "connection closed");
				read += n;
			}
			return buffer;
		}

		// The resultCode of an LDAPResult: the ENUMERATED right after the protocolOp header.
		private static int ResultCode(byte[] body)
		{
			int op = 2 + body[1];
			int content = op + 2;
			Assert.Equal(0x0a, body[content]);
			return body[content + 2];
		}

		[Fact]
		public void BindAndSearchAnswerTheDomainsUsers()
		{
			using (TcpClient client = new TcpClient())
			{
				NetworkStream stream = Connect(client);
				// Every entry that has a mail value.
				string[] found = Found(stream, 2, Tlv(0x87, Text("mail")));
				foreach (string user in new[] { "alice", "bob", "carol" })
					Assert.Contains(user, found);
			}
		}

		[Fact]
		public void BindWithWrongPasswordGivesInvalidCredentials()
		{
			using (TcpClient client = new TcpClient())
			{
				client.Connect(IPAddress.Loopback, port);
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 15000;

				byte[] bind = Bind(1, "alice@" + ServerStore.Domain, "wrong");
				stream.Write(bind, 0, bind.Length);
				Assert.Equal(49, ResultCode(ReadUntil(stream, 0x61).Single()));
			}
		}

		[Fact]
		public void RequestSplitOverTwoWritesIsAnswered()
		{
			using (TcpClient client = new TcpClient())
			{
				client.NoDelay = true;
				client.Connect(IPAddress.Loopback, port);
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 15000;

				byte[] bind = Bind(1, "alice@" + ServerStore.Domain, "alice-pw");
				stream.Write(bind, 0, 10);
				System.Threading.Thread.Sleep(300);
				stream.Write(bind, 10, bind.Length - 10);
				Assert.Equal(0, ResultCode(ReadUntil(stream, 0x61).Single()));
			}
		}

		[Fact]
		public void SubstringFilterWithInitialAndFinalPartsIsAnswered()
		{
			using (TcpClient client = new TcpClient())
			{
				NetworkStream stream = Connect(client);
				// (cn=al*ple)
				byte[] filter = Tlv(0xa4, Tlv(0x04, Text("cn")), Tlv(0x30, Tlv(0x80, Text("al")), Tlv(0x82, Text("ple"))));
				Assert.Equal(new[] { "alice" }, Found(stream, 2, filter));
			}
		}

		[Fact]
		public void EqualityFilterNeedsEveryWordOfTheName()
		{
			using (TcpClient client = new TcpClient())
			{
				NetworkStream stream = Connect(client);
				Assert.Equal(new[] { "alice" }, Found(stream, 2, EqualityFilter("cn", "Example alice")));
				Assert.Empty(Found(stream, 3, EqualityFilter("cn", "alice Nobody")));
			}
		}

		[Fact]
		public void ApproximateValueMatchesBySoundexCode()
		{
			using (TcpClient client = new TcpClient())
			{
				NetworkStream stream = Connect(client);
				// Pfaul and paul are both P400: F has the code of the first letter P.
				Assert.Equal(new[] { "paul" }, Found(stream, 2, EqualityFilter("cn", "~Pfaul")));
				// Exaxmple is E225, as the vowel between the two X keeps both; Example is E251.
				Assert.Empty(Found(stream, 3, EqualityFilter("cn", "~Exaxmple")));
			}
		}

		[Fact]
		public void NewDomainListensOnTheServersLdapPort()
		{
			// MailServer.LoadEndPoints listens for LDAP on each domain's ldapPort; 0 would be a
			// port the system picks.
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			Assert.Equal(store.Mailman.settings.LDAPSettings.LDAP_Port, domain.settings.ldapPort);
		}

		public void Dispose()
		{
			server.Stop();
			server.KillSessions();
		}
	}
}
