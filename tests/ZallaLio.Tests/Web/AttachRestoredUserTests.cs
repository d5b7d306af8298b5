using System.IO;
using global::EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The restore page's "attach user" (frmRestoreUser): a user folder put back under the domain's
	// Users folder joins the account list, within the licence's user limit.
	[Collection("Servers")]
	public class AttachRestoredUserTests
	{
		private readonly ServerStore store;

		public AttachRestoredUserTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void AttachUserTakesARestoredFolderOnceAndKeepsTheUserLimit()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			string users = Path.Combine(store.Root, "Domains", ServerStore.Domain, "Users");
			Directory.CreateDirectory(Path.Combine(users, "restored"));
			Directory.CreateDirectory(Path.Combine(users, "overlimit"));
			int maxUsers = store.Mailman.settings.ServerSettings.maxUsers;
			store.Mailman.settings.ServerSettings.maxUsers = -1;
			try
			{
				Assert.NotEqual("", mail.AttachUser(session, "nofolder@" + ServerStore.Domain));

				Assert.Equal("", mail.AttachUser(session, "restored@" + ServerStore.Domain));
				Assert.Equal("restored", mail.GetUser(session, "restored@" + ServerStore.Domain).userName);
				Assert.NotEqual("", mail.AttachUser(session, "restored@" + ServerStore.Domain));

				store.Mailman.settings.ServerSettings.maxUsers = store.Mailman.UserCount;
				Assert.NotEqual("", mail.AttachUser(session, "overlimit@" + ServerStore.Domain));
			}
			finally
			{
				store.Mailman.settings.ServerSettings.maxUsers = maxUsers;
				mail.DeleteUser(session, ServerStore.Domain, "restored");
			}
		}
	}
}
