using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Relay
{
	// The account import page's Cancel: ending the migration of its account's guid stops the
	// running one-time import, as the page starts it, and drops its status and account.
	[Collection("Servers")]
	public class OneTimeImportCancelTests
	{
		private readonly ServerStore store;
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

		public OneTimeImportCancelTests(ServerStore store)
		{
			this.store = store;
			store.Mailman.settings.PathSettings.imapRetrievalDownloadPath = Path.Combine(store.Root, "Retrieval");
		}

		[Fact]
		public void EndingTheImportsGuidStopsTheRunningOneTimeImport()
		{
			// An IMAP server that lists one message and never sends it.
			using (ScriptedServer server = new ScriptedServer("* OK IMAP ready", line =>
			{
				string tag = line.Split(' ')[0];
				if (line.Contains("UID FETCH"))
					return "";
				return (line.Contains("FETCH 1:*") ? "* 1 FETCH (UID 1)\r\n" : "") + tag + " OK done";
			}))
			{
				Mail mail = new Mail();
				string email = "otcancel@" + ServerStore.Domain;
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, "otcancel", "otcancel-pw", "Ot Cancel", SecurityFlags.BasicUser, false, 0, ""));
				try
				{
					ImapAccountConfig account = new ImapAccountConfig { ServerAddress = "127.0.0.1", ServerPort = server.Port, Username = "old", Password = "old-pw",
						Guid = Guid.NewGuid().ToString("N"), IsManualRetrieval = true, UseOnlyOnce = true, AccountTypeDescription = "Other" };
					mail.DoOneTimeImapRetrieval(session, email, account);
					ServerStore.WaitUntil(() => { lock (server.Received) return server.Received.Any(l => l.Contains("UID FETCH")); });
					Assert.False(mail.GetMailboxImportStatus(session, email).Status.Values.Any(v => v.Done));

					mail.RemoveFromMigrationQueue(Guid.Parse(account.Guid));
					Assert.Null(mail.GetMailboxImportStatus(session, email));
					Assert.Empty(mail.GetUsersImapAccounts(session, email));
				}
				finally
				{
					store.Mailman.DeleteUser(ServerStore.Domain, "otcancel");
				}
			}
		}
	}
}
