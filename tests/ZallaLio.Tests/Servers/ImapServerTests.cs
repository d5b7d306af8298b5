using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib;
using TcpServerLib.Pooled;
using Xunit;

namespace ZallaLio.Tests.Servers
{
	// The IMAP listener as MailServer.StartIMAPServer builds it, on 127.0.0.1 and a free port.
	[Collection("Servers")]
	public class ImapServerTests : IDisposable
	{
		private readonly ServerStore store;
		private readonly PooledIMAPServer server;
		private readonly int port = ServerStore.FreePort();

		public ImapServerTests(ServerStore store)
		{
			this.store = store;
			server = store.StartImapServer(port);
		}

		// Sends a tagged command and returns its untagged lines and the tagged OK that ends them.
		private static List<string> Ok(LineClient c, string tag, string command)
		{
			c.Send(tag + " " + command);
			List<string> lines = c.ReadUntil(l => l.StartsWith(tag + " "));
			Assert.StartsWith(tag + " OK", lines.Last());
			return lines;
		}

		[Fact]
		public void SessionReadsFlagsCopiesAndExpunges()
		{
			store.AddInboxMessage("ivy", "first", "one");
			store.AddInboxMessage("ivy", "second", "two");

			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Ok(c, "a1", "LOGIN ivy@" + ServerStore.Domain + " ivy-pw");
				Assert.Contains(Ok(c, "a2", "LIST \"\" \"*\""), l => l.StartsWith("* LIST") && l.ToUpperInvariant().Contains("INBOX"));
				Assert.Contains("* 2 EXISTS", Ok(c, "a3", "SELECT INBOX"));
				Assert.Contains(Ok(c, "a4", "FETCH 1 (BODY[HEADER.FIELDS (SUBJECT)])"), l => l.Contains("Subject: first"));
				Assert.Contains(Ok(c, "a5", "STORE 1 +FLAGS (\\Seen)"), l => l.ToUpperInvariant().Contains("FLAGS (\\SEEN)"));
				Ok(c, "a6", "CREATE Archive");
				Ok(c, "a7", "COPY 2 Archive");
				Ok(c, "a8", "STORE 2 +FLAGS (\\Deleted)");
				Assert.Contains("* 2 EXPUNGE", Ok(c, "a9", "EXPUNGE"));
				Assert.Contains("* SEARCH 1", Ok(c, "a10", "SEARCH SEEN"));
				Assert.Contains(Ok(c, "a11", "LOGOUT"), l => l.StartsWith("* BYE"));
			}

			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("ivy@" + ServerStore.Domain, out mm));
			Assert.Equal(1, mm.Inbox.MessageArr.Count());
			Assert.Equal(1, mm.GetMailbox("Archive").MessageArr.Count());
		}

		[Fact]
		public void SearchOfOnlyAMessageSetFindsItsMessages()
		{
			store.Mailman.AddUser(ServerStore.Domain, "sid", "sid-pw", "sid Example", SecurityFlags.BasicUser, false, 0, "");
			store.AddInboxMessage("sid", "setsearch", "one");

			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Ok(c, "s1", "LOGIN sid@" + ServerStore.Domain + " sid-pw");
				Ok(c, "s2", "SELECT INBOX");
				Assert.Contains("* SEARCH 1", Ok(c, "s3", "SEARCH 1"));
				Assert.Contains(Ok(c, "s4", "UID SEARCH 1:*"), l => l.StartsWith("* SEARCH ") && l.Length > "* SEARCH ".Length);
				Ok(c, "s5", "LOGOUT");
			}
		}

		// Three messages in a new folder of ivy's; returns the folder and the last message's UID.
		private string FolderOfThree(out uint lastUid)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("ivy@" + ServerStore.Domain, out mm));
			string folder = "Three" + Guid.NewGuid().ToString("N").Substring(0, 8);
			for (int i = 1; i <= 3; i++)
			{
				string text = "From: sender@remote.test\r\nSubject: m" + i + "\r\n\r\nbody\r\n";
				mm.AddMessage(ref text, folder, true);
			}
			lastUid = mm.GetMailbox(folder).MessageArr.Last().Uid;
			return folder;
		}

		[Fact]
		public void SearchForTheAsteriskAloneFindsOnlyTheLastMessage()
		{
			uint lastUid;
			string folder = FolderOfThree(out lastUid);
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Ok(c, "l1", "LOGIN ivy@" + ServerStore.Domain + " ivy-pw");
				Ok(c, "l2", "SELECT " + folder);
				Assert.Contains("* SEARCH 3", Ok(c, "l3", "SEARCH *"));
				Assert.Contains("* SEARCH " + lastUid, Ok(c, "l4", "UID SEARCH UID *"));
			}
		}

		[Fact]
		public void FetchOfTheAsteriskAloneReturnsOnlyTheLastMessage()
		{
			uint lastUid;
			string folder = FolderOfThree(out lastUid);
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Ok(c, "f1", "LOGIN ivy@" + ServerStore.Domain + " ivy-pw");
				Ok(c, "f2", "SELECT " + folder);
				Assert.Equal(new[] { "* 3 FETCH (UID " + lastUid + ")" }, Ok(c, "f3", "FETCH * (UID)").Where(l => l.StartsWith("* ")).ToArray());
				Assert.Equal(new[] { "* 3 FETCH (UID " + lastUid + ")" }, Ok(c, "f4", "UID FETCH * (UID)").Where(l => l.StartsWith("* ")).ToArray());
			}
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Assert.StartsWith("b1 NO", c.Command("b1 LOGIN ivy@" + ServerStore.Domain + " wrong"));
			}
		}

		[Fact]
		public void HeaderLiteralCountsTheBytesItSends()
		{
			// An 8-bit subject and sender name, in the header and the whole message: the size in braces must count the bytes that follow,
			// or the client reads the literal short and the rest of the reply as a new line.
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("ivy@" + ServerStore.Domain, out mm));
			string text = "From: J\u00fcrgen <sender@remote.test>\r\nSubject: Gr\u00fc\u00dfe aus K\u00f6ln\r\n\r\nthree\r\n";
			mm.AddMessage(ref text, "Greetings", true);

			using (LineClient c = new LineClient(port))
			{
				Assert.StartsWith("* OK", c.ReadLine());
				Ok(c, "h1", "LOGIN ivy@" + ServerStore.Domain + " ivy-pw");
				Ok(c, "h2", "SELECT Greetings");
				foreach (string item in new[] { "RFC822.HEADER", "BODY.PEEK[HEADER]", "BODY.PEEK[HEADER.FIELDS (FROM SUBJECT)]", "BODY.PEEK[]" })
				{
					List<string> lines = Ok(c, "h3", "FETCH 1 (" + item + ")");
					int start = lines.FindIndex(l => l.EndsWith("}"));
					int size = int.Parse(lines[start].Substring(lines[start].LastIndexOf('{') + 1).TrimEnd('}'));
					int end = lines.FindIndex(start, l => l == ")");
					// The client reads with one character a byte, so each line counts its bytes and CRLF.
					Assert.Equal(size, lines.Skip(start + 1).Take(end - start - 1).Sum(l => l.Length + 2));
				}
				// In the envelope the sender's name is a literal of its own, then " NIL" and the address.
				List<string> envelope = Ok(c, "h4", "FETCH 1 (ENVELOPE)");
				int named = envelope.FindIndex(l => l.EndsWith("}"));
				int nameSize = int.Parse(envelope[named].Substring(envelope[named].LastIndexOf('{') + 1).TrimEnd('}'));
				Assert.StartsWith(" NIL", envelope[named + 1].Substring(nameSize));
			}
		}

		[Fact]
		public void ExaminedMailboxRefusesStoresUntilSelected()
		{
			store.Mailman.AddUser(ServerStore.Domain, "eve", "eve-pw", "eve Example", SecurityFlags.BasicUser, false, 0, "");
			store.AddInboxMessage("eve", "examined", "one");

			try
			{
				using (LineClient c = new LineClient(port))
				{
					Assert.StartsWith("* OK", c.ReadLine());
					Ok(c, "e1", "LOGIN eve@" + ServerStore.Domain + " eve-pw");
					Ok(c, "e2", "EXAMINE INBOX");
					Ok(c, "e2s", "STATUS INBOX (MESSAGES)");
					Assert.StartsWith("e3 BAD", c.Command("e3 STORE 1 +FLAGS (\\Flagged)"));
					Assert.StartsWith("e4 BAD", c.Command("e4 UID STORE 1:* +FLAGS (\\Flagged)"));
					// SELECT opens the same mailbox for writing again; the reply lists every flag the message has.
					Ok(c, "e5", "SELECT INBOX");
					Assert.Contains("* 1 FETCH (FLAGS (\\SEEN))", Ok(c, "e6", "UID STORE 1:* +FLAGS (\\Seen)"));
					Ok(c, "e7", "LOGOUT");
				}
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "eve");
			}
		}

		[Fact]
		public void SynchronousSessionClosesAfterTooManyBadCommands()
		{
			// TcpServer runs each session on a thread of its own through IMAPSession.StartProcessing.
			int syncPort = ServerStore.FreePort();
			IMAPServer sync = new IMAPServer(new TcpServerSettings() { Name = "imap-sync", LogFilePath = Path.Combine(store.Mailman.settings.PathSettings.logPath, "imapSync.log") });
			sync.AddEndPoint(new IPEndPoint(IPAddress.Loopback, syncPort));
			sync.Start();
			try
			{
				ServerStore.WaitUntil(() => sync.IsRunning);
				using (LineClient c = new LineClient(syncPort))
				{
					Assert.StartsWith("* OK", c.ReadLine());
					int max = store.Mailman.settings.IMAPSettings.imapMaxBadCommands;
					for (int i = 1; i < max; i++)
						Assert.StartsWith("x" + i + " BAD", c.Command("x" + i + " BOGUS"));
					Assert.StartsWith("* BAD Too many bad commands", c.Command("x" + max + " BOGUS"));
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
