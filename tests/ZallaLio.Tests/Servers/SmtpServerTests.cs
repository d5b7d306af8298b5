using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using Xunit;
using ZallaLio.Tests.EvbeDex;

namespace ZallaLio.Tests.Servers
{
	// The SMTP listener as MailServer.StartSMTPServer builds it, on 127.0.0.1 and a free port.
	[Collection("Servers")]
	public class SmtpServerTests : IDisposable
	{
		private readonly ServerStore store;
		private readonly PooledSMTPServer server;
		private readonly int port = ServerStore.FreePort();
		// RCPT looks up the recipient domain's MX (smart-host check): a name server on this
		// machine answers it at once, whatever ran before.
		private readonly FakeDnsServer dns = new FakeDnsServer();

		public SmtpServerTests(ServerStore store)
		{
			this.store = store;
			global::EvbeDex.DNS.DnsManager.DnsServers = new[] { "127.0.0.1" };
			GlobalSettings settings = store.Mailman.settings;
			server = new PooledSMTPServer(new PooledTcpServerSettings()
			{
				name = "smtp",
				processingThreads = settings.SMTPSettings.maxSmtpThreads,
				logFilePath = Path.Combine(settings.PathSettings.logPath, "smtpLog.log"),
				msgIDLog = Path.Combine(settings.PathSettings.logPath, "messageid.log")
			});
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			ServerStore.WaitUntil(() => server.IsRunning);
		}

		private static string B64(string text)
		{
			return Convert.ToBase64String(Encoding.ASCII.GetBytes(text));
		}

		[Fact]
		public void AuthenticatedMailToLocalUserLeavesSpoolFile()
		{
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("220", c.SmtpReply());
				Assert.StartsWith("250", c.Smtp("EHLO client.test"));
				Assert.StartsWith("334", c.Smtp("AUTH LOGIN"));
				Assert.StartsWith("334", c.Smtp(B64("alice@" + ServerStore.Domain)));
				Assert.StartsWith("235", c.Smtp(B64("alice-pw")));
				Assert.StartsWith("250", c.Smtp("MAIL FROM:<alice@" + ServerStore.Domain + ">"));
				Assert.StartsWith("250", c.Smtp("RCPT TO:<bob@" + ServerStore.Domain + ">"));
				Assert.StartsWith("354", c.Smtp("DATA"));
				Assert.StartsWith("250", c.Smtp("Subject: spool check\r\n\r\nhello bob\r\n."));
				Assert.StartsWith("221", c.Smtp("QUIT"));
			}

			string spool = store.Mailman.settings.PathSettings.spoolPath;
			string eml = Directory.GetFiles(spool, "*.eml", SearchOption.AllDirectories)
				.Single(f => File.ReadAllText(f).Contains("Subject: spool check"));
			string[] header = File.ReadAllLines(Path.ChangeExtension(eml, ".hdr"));
			Assert.Equal("Written", header[0].Trim());
			Assert.Equal("bob@" + ServerStore.Domain, header[2]);
		}

		[Fact]
		public void RelayWithoutAuthAndUnknownLocalUserAreRefused()
		{
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("220", c.SmtpReply());
				Assert.StartsWith("250", c.Smtp("EHLO client.test"));
				Assert.StartsWith("250", c.Smtp("MAIL FROM:<someone@remote.test>"));
				Assert.StartsWith("550", c.Smtp("RCPT TO:<friend@elsewhere.test>"));
				Assert.StartsWith("550", c.Smtp("RCPT TO:<nobody@" + ServerStore.Domain + ">"));
			}
		}

		[Fact]
		public void SessionOnDefaultLimitsOutlivesABadCommand()
		{
			// A mailConfig.xml that doesn't set smtpMaxBadCommands leaves the default in force.
			GlobalSettings settings = store.Mailman.settings;
			int configured = settings.SMTPSettings.smtpMaxBadCommands;
			settings.SMTPSettings.smtpMaxBadCommands = new global::ZallaLio.Config.GlobalSettings.SMTPSettings().smtpMaxBadCommands;
			try
			{
				using (LineClient c = new LineClient(port))
				{
					Assert.StartsWith("220", c.SmtpReply());
					Assert.StartsWith("500", c.Smtp("FOO"));
					Assert.StartsWith("250", c.Smtp("NOOP"));
				}
			}
			finally
			{
				settings.SMTPSettings.smtpMaxBadCommands = configured;
			}
		}

		[Fact]
		public void GreylistTakesTheAddressADualStackListenerGives()
		{
			// A listener on both IPv6 and IPv4 reports an IPv4 client as "::ffff:192.0.2.10".
			// The first message of a new sender, return path and recipient is held back.
			TimeSpan left;
			Assert.True(new GreyListManager().IsBlocked("::ffff:192.0.2.10", "sender@remote.test", "bob@" + ServerStore.Domain, out left));
		}

		public void Dispose()
		{
			server.Stop();
			server.KillSessions();
			dns.Dispose();
		}
	}
}
