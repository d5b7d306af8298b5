using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using TcpServerLib.Pooled;
using ZallaLio.Config;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Relay
{
	// A user's one-time Exchange import from the EWS endpoint stand-in on 127.0.0.1:80, and a
	// Gmail-type retrieval from the service's own IMAP listener, as the import page starts them.
	[Collection("Servers")]
	public class ExchangeGmailRetrievalTests
	{
		private readonly ServerStore store;
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

		public ExchangeGmailRetrievalTests(ServerStore store)
		{
			this.store = store;
			store.Mailman.settings.PathSettings.imapRetrievalDownloadPath = Path.Combine(store.Root, "Retrieval");
		}

		// Starts the import and waits until its status is done; the status, then cleared.
		private MailboxImportStatus Import(Mail mail, string email, Action start)
		{
			start();
			MailboxImportStatus status = null;
			for (int i = 0; i < 600 && (status == null || !status.Status.Values.All(v => v.Done)); i++)
			{
				Thread.Sleep(50);
				status = mail.GetMailboxImportStatus(session, email);
			}
			Assert.True(status.Status.Values.All(v => v.Done));
			mail.DeclareMailboxImportComplete(session, email);
			return status;
		}

		private ExchangeAccountConfig Exchange(string password)
		{
			return new ExchangeAccountConfig { ServerAddress = "127.0.0.1", Username = "jo", Password = password, Guid = Guid.NewGuid().ToString("N"), UseOnlyOnce = true,
				IsManualRetrieval = true, ItemsToImport = MailboxImportItem.Email | MailboxImportItem.Contacts | MailboxImportItem.Calendar, AccountTypeDescription = "Exchange" };
		}

		[Fact]
		public void ExchangeImportFillsFoldersContactsAndCalendarOnceAndAWrongPasswordEndsWithTheError()
		{
			string mailbox = Path.Combine(store.Root, "exchange-jo");
			Directory.CreateDirectory(Path.Combine(mailbox, "Inbox"));
			Directory.CreateDirectory(Path.Combine(mailbox, "Projects"));
			Directory.CreateDirectory(Path.Combine(mailbox, "Contacts"));
			Directory.CreateDirectory(Path.Combine(mailbox, "Calendar"));
			File.WriteAllText(Path.Combine(mailbox, "Inbox", "1.eml"), "From: a@x.test\r\nSubject: Quarterly figures\r\n\r\nSee attached.\r\n");
			File.WriteAllText(Path.Combine(mailbox, "Projects", "2.eml"), "From: b@x.test\r\nSubject: Kickoff\r\n\r\nMonday.\r\n");
			string t = "xmlns=\"http://schemas.microsoft.com/exchange/services/2006/types\"";
			File.WriteAllText(Path.Combine(mailbox, "Contacts", "c.xml"), "<Contact " + t + "><DisplayName>Ann Lee</DisplayName><GivenName>Ann</GivenName><Surname>Lee</Surname>"
				+ "<EmailAddresses><Entry Key=\"EmailAddress1\">ann@x.test</Entry></EmailAddresses></Contact>");
			File.WriteAllText(Path.Combine(mailbox, "Calendar", "e.xml"), "<CalendarItem " + t + "><Subject>Review</Subject><Start>2026-12-15T09:00:00Z</Start>"
				+ "<End>2026-12-15T10:00:00Z</End><UID>review-1</UID></CalendarItem>");

			Mail mail = new Mail();
			string email = "exim@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "exim", "exim-pw", "Ex Im", SecurityFlags.BasicUser, false, 0, ""));
			EwsEndpoint.Endpoint endpoint = new EwsEndpoint.Endpoint(mailbox, "jo", "jo-pw", "http://127.0.0.1:80/EWS/");
			endpoint.Start();
			try
			{
				MailboxImportStatus status = Import(mail, email, () => mail.DoOneTimeExchangeRetrieval(session, email, Exchange("jo-pw")));
				Assert.Equal(2, status.Status["email"].NumberImported);
				Assert.Equal(1, status.Status["contacts"].NumberImported);
				Assert.Equal(1, status.Status["calendar"].NumberImported);

				// Run again: nothing is added twice.
				Import(mail, email, () => mail.DoOneTimeExchangeRetrieval(session, email, Exchange("jo-pw")));
				MailboxManager mm;
				Assert.True(store.Mailman.GetMailboxManager(email, out mm));
				Assert.True(mm.GetMailbox("Inbox").MessageArr.Single().Contains("See attached"));
				Assert.True(mm.GetMailbox("Projects").MessageArr.Single().Contains("Monday"));
				User user;
				Assert.True(store.Mailman.GetUser(ServerStore.Domain, "exim", out user));
				Assert.Equal("ann@x.test", user.AddressBook.GetContacts().Single().EmailAddress);
				Assert.Contains("SUMMARY:Review", ((global::ZallaLio.Config.Calendaring.CalendarEventData)user.GetCalendarEventList("").Events.Cast<object>().Single()).Data);
				Assert.Empty(user.exchangeAccountCollection.ExchangeAccounts);

				string logPath = Path.Combine(store.Root, "mailboxImport-exim.log");
				store.Mailman.mailboxImportLog = new Log(logPath, (int)LogLevels.Exception);
				status = Import(mail, email, () => mail.DoOneTimeExchangeRetrieval(session, email, Exchange("wrong")));
				Assert.Equal(0, status.Status["email"].NumberImported);
				store.Mailman.mailboxImportLog.Flush();
				Assert.Contains("(Exchange) [" + email + "] - Exchange retrieval from 127.0.0.1 failed: Failed to retreive folders for user: The remote server returned an error: (401) Unauthorized.",
					File.ReadAllText(logPath));
			}
			finally
			{
				endpoint.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "exim");
			}
		}

		[Fact]
		public void ExchangeImportReachesTheEndpointOnTheAccountsPort()
		{
			string mailbox = Path.Combine(store.Root, "exchange-port");
			Directory.CreateDirectory(Path.Combine(mailbox, "Inbox"));
			File.WriteAllText(Path.Combine(mailbox, "Inbox", "1.eml"), "From: a@x.test\r\nSubject: Elsewhere\r\n\r\nOn another port.\r\n");
			Mail mail = new Mail();
			string email = "export@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "export", "export-pw", "Ex Port", SecurityFlags.BasicUser, false, 0, ""));
			int port = ServerStore.FreePort();
			EwsEndpoint.Endpoint endpoint = new EwsEndpoint.Endpoint(mailbox, "jo", "jo-pw", "http://127.0.0.1:" + port + "/EWS/");
			endpoint.Start();
			try
			{
				ExchangeAccountConfig account = Exchange("jo-pw");
				account.ServerPort = port;
				account.ItemsToImport = MailboxImportItem.Email;
				MailboxImportStatus status = Import(mail, email, () => mail.DoOneTimeExchangeRetrieval(session, email, account));
				Assert.Equal(1, status.Status["email"].NumberImported);
			}
			finally
			{
				endpoint.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "export");
			}
		}

		[Fact]
		public void AStoredExchangeAccountIsReadBackAfterTheEmptyAccountListsBeforeIt()
		{
			string folder = Path.Combine(store.Root, "reload-user");
			Directory.CreateDirectory(folder);
			User user = new User(folder, "reload", ServerStore.Domain);
			user.exchangeAccountCollection.AddExchangeAccount(Exchange("jo-pw"));
			user.Save();

			User loaded = new User(folder, "reload", ServerStore.Domain);
			loaded.Load();
			Assert.Equal("jo", loaded.exchangeAccountCollection.ExchangeAccounts.Single().Username);
		}

		[Fact]
		public void GmailRetrievalBringsInTheMessagesOfTheImapAccount()
		{
			int port = ServerStore.FreePort();
			PooledIMAPServer server = store.StartImapServer(port);
			Mail mail = new Mail();
			string email = "gmim@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "gmim", "gmim-pw", "Gm Im", SecurityFlags.BasicUser, false, 0, ""));
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "gmsrc", "gmsrc-pw", "Gm Src", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				store.AddInboxMessage("gmsrc", "From the other side", "Hello over IMAP.");
				GmailAccountConfig account = new GmailAccountConfig { ServerAddress = "127.0.0.1", ServerPort = port, Username = "gmsrc@" + ServerStore.Domain, Password = "gmsrc-pw",
					Guid = Guid.NewGuid().ToString("N"), UseOnlyOnce = true, IsManualRetrieval = true, ItemsToImport = MailboxImportItem.Email, AccountTypeDescription = "Gmail" };

				MailboxImportStatus status = Import(mail, email, () => mail.DoOneTimeGmailRetrieval(session, email, account));
				Assert.Equal(1, status.Status["email"].NumberImported);
				MailboxManager mm;
				Assert.True(store.Mailman.GetMailboxManager(email, out mm));
				Assert.True(mm.GetMailbox("Inbox").MessageArr.Single().Contains("Hello over IMAP"));
			}
			finally
			{
				server.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "gmim");
				store.Mailman.DeleteUser(ServerStore.Domain, "gmsrc");
			}
		}

		[Fact]
		public void ImapRetrievalKeepsTheNonAsciiTextOfAMessage()
		{
			int port = ServerStore.FreePort();
			PooledIMAPServer server = store.StartImapServer(port);
			Mail mail = new Mail();
			string email = "imutf@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "imutf", "imutf-pw", "Im Utf", SecurityFlags.BasicUser, false, 0, ""));
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "imsrc", "imsrc-pw", "Im Src", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				// Added from a file of UTF-8 bytes, so the store counts its size in bytes.
				string source = Path.Combine(store.Root, "imsrc-menu.eml");
				File.WriteAllText(source, "From: sender@remote.test\r\nSubject: Menu\r\n\r\nCaf\u00e9 cr\u00e8me at noon.\r\n", new System.Text.UTF8Encoding(false));
				MailboxManager sourceBoxes;
				Assert.True(store.Mailman.GetMailboxManager("imsrc@" + ServerStore.Domain, out sourceBoxes));
				Assert.True(sourceBoxes.GetMailbox("Inbox").AddMessageWithDate(source, new MessageFlags(false, false, false, false, false, false, false),
					(int)new FileInfo(source).Length, DateTime.Now));
				ImapAccountConfig account = new ImapAccountConfig { ServerAddress = "127.0.0.1", ServerPort = port, Username = "imsrc@" + ServerStore.Domain, Password = "imsrc-pw",
					Guid = Guid.NewGuid().ToString("N"), UseOnlyOnce = true, IsManualRetrieval = true, AccountTypeDescription = "Other" };

				MailboxImportStatus status = Import(mail, email, () => mail.DoOneTimeImapRetrieval(session, email, account));
				Assert.Equal(1, status.Status["email"].NumberImported);
				MailboxManager mm;
				Assert.True(store.Mailman.GetMailboxManager(email, out mm));
				Assert.True(mm.GetMailbox("Inbox").MessageArr.Single().Contains("Caf\u00e9 cr\u00e8me"));
			}
			finally
			{
				server.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "imutf");
				store.Mailman.DeleteUser(ServerStore.Domain, "imsrc");
			}
		}
	}
}
