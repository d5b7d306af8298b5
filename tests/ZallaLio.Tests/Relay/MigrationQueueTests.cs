using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.MessageRetrieval;
using EvbeDex.ZallaLio.Remoting;
using TcpServerLib.Pooled;
using ZallaLio.Common.Config.MailRetrieval;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Relay
{
	// Mailbox migrations queued as the user admin service queues them: an IMAP account on the
	// service's own IMAP listener into another user's mailbox, run by the queue's thread.
	[Collection("Servers")]
	public class MigrationQueueTests
	{
		private readonly ServerStore store;
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

		public MigrationQueueTests(ServerStore store)
		{
			this.store = store;
			store.Mailman.settings.PathSettings.imapRetrievalDownloadPath = Path.Combine(store.Root, "Retrieval");
		}

		private static Dictionary<string, string> Request(string destination, string username, string password, int port)
		{
			return new Dictionary<string, string> { { "IMPORTTYPE", "other" }, { "ACCOUNTTYPE", "imap" }, { "DESTINATION", destination }, { "USERNAME", username },
				{ "PASSWORD", password }, { "SERVERADDRESS", "127.0.0.1" }, { "PORT", port.ToString() }, { "USESSL", "false" }, { "DELETECURRENTMAILBOX", "false" } };
		}

		[Fact]
		public void QueuedImapMigrationBringsTheMessagesInAndAWrongPasswordEndsWithTheError()
		{
			int port = ServerStore.FreePort();
			PooledIMAPServer server = store.StartImapServer(port);
			Mail mail = new Mail();
			string email = "mqdst@" + ServerStore.Domain;
			string source = "mqsrc@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "mqdst", "mqdst-pw", "Mq Dst", SecurityFlags.BasicUser, false, 0, ""));
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "mqsrc", "mqsrc-pw", "Mq Src", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				store.AddInboxMessage("mqsrc", "Moving house", "Mail from the old server.");
				MigrationQueue.Start();
				mail.QueueMigrationRequest(Request(email, source, "mqsrc-pw", port));
				mail.QueueMigrationRequest(Request(email, source, "wrong", port));

				List<MigrationGridItem> migrations = null;
				for (int i = 0; i < 300 && (migrations == null || migrations.Any(m => m.statusString == "Queued" || m.statusString.StartsWith("Running"))); i++)
				{
					System.Threading.Thread.Sleep(100);
					migrations = mail.GetCurrentMigrations(session).Where(m => m.DestinationAddress == email).ToList();
				}
				Assert.Equal(new[] { "Complete: 1 email", "Failed: [" + email + "] Could not log in to 127.0.0.1 as " + source }, migrations.Select(m => m.statusString));
				Assert.Contains(migrations[1].ID + "," + email + ",Failed: ", mail.GetMigrationQueueStatus().Single(s => s.StartsWith(migrations[1].ID.ToString())));

				MailboxManager mm;
				Assert.True(store.Mailman.GetMailboxManager(email, out mm));
				Assert.True(mm.GetMailbox("Inbox").MessageArr.Single().Contains("Mail from the old server."));
				User user;
				Assert.True(store.Mailman.GetUser(ServerStore.Domain, "mqdst", out user));
				Assert.Empty(user.imapAccountCollection.IMAPAccounts);
				Assert.Null(mail.GetMailboxImportStatus(session, email));

				foreach (MigrationGridItem migration in migrations)
					mail.RemoveFromMigrationQueue(migration.ID);
				Assert.DoesNotContain(mail.GetCurrentMigrations(session), m => m.DestinationAddress == email);
			}
			finally
			{
				server.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "mqdst");
				store.Mailman.DeleteUser(ServerStore.Domain, "mqsrc");
			}
		}
	}
}
