using System.Collections.Generic;
using System.IO;
using EvbeDex.LicensingEx;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.MailStore
{
	// The free edition: an empty licence key activates the store with the free limits, and the store
	// counts as activated only while its domains and users stay within them.
	[Collection("Servers")]
	public class FreeEditionLimitsTests
	{
		private readonly ServerStore store;

		public FreeEditionLimitsTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void EmptyKeyIsActivatedWithinTheFreeLimitsOnly()
		{
			Mailman mailman = store.Mailman;
			mailman.settings.ServerSettings.licenseKey = "";
			mailman.settings.Activation = "";

			// No hosting control panel on this machine, so the Small edition: one domain, ten users.
			Assert.True(mailman.settings.ServerSettings.isActivated);
			Assert.Equal(EditionType.Small, mailman.settings.ServerSettings.functionality);
			Assert.Equal(1, mailman.settings.ServerSettings.maxDomains);
			Assert.Equal(10, mailman.settings.ServerSettings.maxUsers);
			Assert.Single(mailman.DomainsArr);

			List<string> added = new List<string>();
			try
			{
				while (mailman.UserCount < 10)
				{
					string name = "free" + added.Count;
					Assert.True(mailman.AddUser(ServerStore.Domain, name, "pw", name, SecurityFlags.BasicUser, false, 0, ""));
					added.Add(name);
				}
				Assert.True(mailman.IsActivated);

				Assert.True(mailman.AddUser(ServerStore.Domain, "free-extra", "pw", "Extra", SecurityFlags.BasicUser, false, 0, ""));
				added.Add("free-extra");
				Assert.False(mailman.IsActivated);

				mailman.DeleteUser(ServerStore.Domain, "free-extra");
				added.Remove("free-extra");
				Assert.True(mailman.IsActivated);

				Assert.True(mailman.AddDomain("second.test", Path.Combine(store.Root, "Domains", "second.test")));
				Assert.False(mailman.IsActivated);
			}
			finally
			{
				Domain second;
				if (mailman.GetDomain("second.test", out second))
					mailman.DeleteDomain("second.test", true);
				foreach (string name in added)
					mailman.DeleteUser(ServerStore.Domain, name);
			}
			Assert.True(mailman.IsActivated);
		}
	}
}
