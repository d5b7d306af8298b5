using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Remoting
{
	// The service's add calls keep to the free edition's limits (one domain, ten users): past them they
	// throw the exception the pages and SOAP services catch, and store nothing.
	[Collection("Servers")]
	public class MailAddLimitsTests
	{
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
		private readonly ServerStore store;

		public MailAddLimitsTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void AddsPastTheFreeLimitsAreRefusedAndStoreNothing()
		{
			Mailman mailman = store.Mailman;
			mailman.settings.ServerSettings.licenseKey = "";
			mailman.settings.Activation = "";
			Mail mail = new Mail();
			List<string> added = new List<string>();
			try
			{
				while (mailman.UserCount < 10)
				{
					string name = "limit" + added.Count;
					mail.AddUser(session, ServerStore.Domain, new UserData(new SecurityFlagsData(false, false), name, name, ServerStore.Domain, "Pw-" + added.Count, 0, global::ZallaLio.Config.Security.UserServicePermissions.All));
					added.Add(name);
				}

				Assert.Throws<SystemLimitExceededException>(() => mail.AddUser(session, ServerStore.Domain, new UserData(new SecurityFlagsData(false, false), "Eleventh", "eleventh", ServerStore.Domain, "Pw-11", 0, global::ZallaLio.Config.Security.UserServicePermissions.All)));
				Assert.Equal(10, mailman.UserCount);
				Assert.False(mailman.Exists("eleventh@" + ServerStore.Domain));

				string path = Path.Combine(store.Root, "Domains", "limit2.test");
				Assert.Throws<SystemLimitExceededException>(() => mail.AddDomain(session, new DomainData("limit2.test", path)));
				Assert.Single(mailman.DomainsArr);
				Assert.False(Directory.Exists(path));
				Assert.True(mailman.IsActivated);
			}
			finally
			{
				foreach (string name in added)
					mailman.DeleteUser(ServerStore.Domain, name);
			}
		}
	}
}
