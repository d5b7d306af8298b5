using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The older SOAP alias service (WebServices/svcAliasAdmin, no newer twin) as the web host runs
	// it, over the newer RemoteWrapper to the hosted service.
	[Collection("Servers")]
	public class OlderServicesTests
	{
		private readonly ServerStore store;

		public OlderServicesTests(ServerStore store)
		{
			this.store = store;
			// RemoteMailTests hosts the service's remoting objects once for the whole collection.
			RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
		}

		[Fact]
		public void AliasServiceAddsListsAndDeletesAnAliasAndRefusesAWrongPassword()
		{
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "WebServices/svcAliasAdmin.asmx", "", new StringWriter()));
			try
			{
				var service = new RenbeRix.WebServices.svcAliasAdmin();
				string domain = ServerStore.Domain;

				Assert.True(service.AddAlias("admin", "admin", domain, "older-sales", new[] { "carol@" + domain }).Result);
				var alias = service.GetAliases("admin", "admin", domain).AliasInfos.Single(a => a.Name == "older-sales");
				Assert.Equal(new[] { "carol@" + domain }, alias.Addresses);

				Assert.True(service.DeleteAlias("admin", "admin", domain, "older-sales").Result);
				Assert.DoesNotContain(service.GetAliases("admin", "admin", domain).AliasInfos, a => a.Name == "older-sales");

				var refused = service.GetAliases("admin", "wrong", domain);
				Assert.False(refused.Result);
				Assert.Equal(-1, refused.ResultCode);
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		// The older user service's updates keep a system admin's right.
		[Fact]
		public void OlderUserUpdatesKeepTheSystemAdminRight()
		{
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "WebServices/svcUserAdmin.asmx", "", new StringWriter()));
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			string email = "olderkeeper@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "olderkeeper", "Older-Pass-8", "Older Keeper", new SecurityFlags(true, false), false, 0, ""));
			try
			{
				var service = new RenbeRix.WebServices.svcUserAdmin();
				Assert.True(service.UpdateUser("admin", "admin", email, "Older-Pass-8", "Older", "Keeper", false).Result);
				Assert.True(mail.GetUser(session, email).securityFlags.IsSystemAdmin);
				Assert.True(service.UpdateUser2("admin", "admin", email, "Older-Pass-8", "Older", "Keeper", false, 0).Result);
				Assert.True(mail.GetUser(session, email).securityFlags.IsSystemAdmin);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "olderkeeper");
				HttpContext.Current = null;
			}
		}
	}
}
