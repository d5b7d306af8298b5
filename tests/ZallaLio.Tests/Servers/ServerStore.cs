using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using Xunit;

namespace ZallaLio.Tests.Servers
{
	// The mail store the protocol servers run over: a fresh mail root under the temp folder, one
	// domain with five users, made through the store's own calls. Mailman is one per process, so
	// every server test shares this store and runs in the one collection below.
	public sealed class ServerStore : IDisposable
	{
		public const string Domain = "servers.test";
		public readonly string Root;
		public readonly Mailman Mailman;

		public ServerStore()
		{
			Root = Path.Combine(Path.GetTempPath(), "zl-servers-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			DataManager.mailRootPath = Root;

			Mailman = Mailman.Get();
			Mailman.settings.PathSettings.rootMailPath = Root;
			Mailman.settings.PathSettings.logPath = Directory.CreateDirectory(Path.Combine(Root, "Logs")).FullName;
			Mailman.settings.PathSettings.spoolPath = Directory.CreateDirectory(Path.Combine(Root, "Spool")).FullName;

			// Limits as an administrator sets them: at 0 a listener gives a client no time to
			// answer and ends a session on its first bad command. No relaying for strangers.
			Mailman.settings.SMTPSettings.relayOption = global::ZallaLio.Config.SMTP.RelayOption.Noone;
			Mailman.settings.SMTPSettings.smtpCommandIdleTimeout = 60;
			Mailman.settings.SMTPSettings.smtpMaxBadCommands = 10;
			Mailman.settings.POPSettings.popCommandIdleTimeoutInMinutes = 5;
			Mailman.settings.POPSettings.popMaxBadCommands = 10;
			Mailman.settings.IMAPSettings.imapCommandIdleTimeoutInMinutes = 5;
			Mailman.settings.IMAPSettings.imapMaxBadCommands = 10;
			Mailman.settings.LDAPSettings.LDAP_CommandIdleTimeout = 30;
			Mailman.settings.LDAPSettings.LDAP_SessionIdleTimeout = 60;

			Assert.True(Mailman.AddDomain(Domain, Path.Combine(Root, "Domains", Domain)));
			foreach (string user in new[] { "alice", "bob", "carol", "paul", "ivy" })
				Assert.True(Mailman.AddUser(Domain, user, user + "-pw", user + " Example", SecurityFlags.BasicUser, false, 0, ""));
		}

		// Puts a message into a user's Inbox the way the store's delivery does.
		public void AddInboxMessage(string user, string subject, string body)
		{
			MailboxManager mm;
			Assert.True(Mailman.GetMailboxManager(user + "@" + Domain, out mm));
			string text = "From: sender@remote.test\r\nTo: " + user + "@" + Domain + "\r\nSubject: " + subject + "\r\n\r\n" + body + "\r\n";
			mm.AddMessage(ref text, "Inbox", false);
		}

		// Takes out of the spool the messages to a recipient that no relay here reaches.
		public void RemoveSpooled(string recipient)
		{
			foreach (string header in Directory.GetFiles(Mailman.settings.PathSettings.spoolPath, "*.hdr", SearchOption.AllDirectories))
			{
				if (!File.ReadAllText(header).Contains(recipient))
					continue;
				File.Delete(Path.ChangeExtension(header, ".eml"));
				File.Delete(header);
			}
		}

		// An IMAP listener over this store on the loopback port, started and answering.
		public PooledIMAPServer StartImapServer(int port)
		{
			PooledIMAPServer server = new PooledIMAPServer(new PooledTcpServerSettings()
			{
				name = "imap",
				processingThreads = Mailman.settings.IMAPSettings.imapConnections,
				logFilePath = Path.Combine(Mailman.settings.PathSettings.logPath, "imapLog.log")
			});
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			WaitUntil(() => server.IsRunning);
			return server;
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static void WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(50);
			Assert.True(condition());
		}

		public void Dispose()
		{
			try { Directory.Delete(Root, true); } catch { }
		}
	}

	[CollectionDefinition("Servers")]
	public class ServersCollection : ICollectionFixture<ServerStore>
	{
	}
}
