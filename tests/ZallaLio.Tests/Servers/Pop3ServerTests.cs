using System;
using System.IO;
using System.Linq;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib;
using TcpServerLib.Pooled;
using Xunit;

namespace ZallaLio.Tests.Servers
{
	// The POP3 listener as MailServer.StartPOPServer builds it, on 127.0.0.1 and a free port.
	[Collection("Servers")]
	public class Pop3ServerTests : IDisposable
	{
		private readonly ServerStore store;
		private readonly PooledPOPServer server;
		private readonly int port = ServerStore.FreePort();

		public Pop3ServerTests(ServerStore store)
		{
			this.store = store;
			GlobalSettings settings = store.Mailman.settings;
			server = new PooledPOPServer(new PooledTcpServerSettings()
			{
				name = "pop",
				processingThreads = settings.POPSettings.maxPopThreads,
				logFilePath = Path.Combine(settings.PathSettings.logPath, "popLog.log")
			});
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			ServerStore.WaitUntil(() => server.IsRunning);
		}

		[Fact]
		public void UserListsReadsAndDeletesMessages()
		{
			store.AddInboxMessage("paul", "first", "one");
			store.AddInboxMessage("paul", "second", "two");

			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("+OK", c.ReadLine());
				Assert.StartsWith("+OK", c.Command("USER paul@" + ServerStore.Domain));
				Assert.StartsWith("+OK", c.Command("PASS paul-pw"));
				Assert.StartsWith("+OK 2 ", c.Command("STAT"));

				c.Send("LIST");
				Assert.Equal(new[] { "1", "2" }, c.ReadUntil(l => l == ".").Skip(1).TakeWhile(l => l != ".").Select(l => l.Split(' ')[0]));

				c.Send("RETR 1");
				Assert.Contains("Subject: first", c.ReadUntil(l => l == "."));

				Assert.StartsWith("+OK", c.Command("DELE 1"));
				Assert.StartsWith("+OK", c.Command("QUIT"));
			}

			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("paul@" + ServerStore.Domain, out mm));
			Assert.Equal(1, mm.Inbox.MessageArr.Count());
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("+OK", c.ReadLine());
				Assert.StartsWith("+OK", c.Command("USER paul@" + ServerStore.Domain));
				Assert.StartsWith("-ERR", c.Command("PASS wrong"));
			}
		}

		[Fact]
		public void SynchronousSessionClosesAfterTooManyBadCommands()
		{
			// TcpServer runs each session on a thread of its own through POPSession.StartProcessing.
			int syncPort = ServerStore.FreePort();
			POPServer sync = new POPServer(new TcpServerSettings() { Name = "pop-sync", LogFilePath = Path.Combine(store.Mailman.settings.PathSettings.logPath, "popSync.log") });
			sync.AddEndPoint(new IPEndPoint(IPAddress.Loopback, syncPort));
			sync.Start();
			try
			{
				ServerStore.WaitUntil(() => sync.IsRunning);
				using (LineClient c = new LineClient(syncPort))
				{
					Assert.StartsWith("+OK", c.ReadLine());
					int max = store.Mailman.settings.POPSettings.popMaxBadCommands;
					for (int i = 1; i < max; i++)
						Assert.StartsWith("-ERR Invalid command", c.Command("BOGUS"));
					Assert.StartsWith("-ERR Too many bad commands", c.Command("BOGUS"));
					Assert.Null(c.ReadLine());
				}
			}
			finally
			{
				sync.Stop();
				sync.KillSessions();
			}
		}

		public void Dispose()
		{
			server.Stop();
			server.KillSessions();
		}
	}
}
