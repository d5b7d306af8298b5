using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.MailStore
{
	// The server settings the protocol settings and reserved domain names pages save stay in
	// mailConfig.xml across a restart. The mail root is a static of the store, so this runs in the
	// servers' collection and puts it back.
	[Collection("Servers")]
	public class ServerSettingsTests
	{
		private readonly ServerStore store;

		public ServerSettingsTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void ReservedDomainNamesAndSendingSwitchesAreLoadedBack()
		{
			string savedRoot = DataManager.mailRootPath;
			DataManager.mailRootPath = Directory.CreateDirectory(Path.Combine(store.Root, "server-settings-" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				GlobalSettings settings = new GlobalSettings();
				settings.ServerSettings.reservedDomainNames.Add("reserved.test");
				settings.ServerSettings.disableRemoteBounces = true;
				settings.ServerSettings.requireSendAddressAuthMatch = true;
				settings.ServerSettings.requireSendDomainAuthMatch = true;
				settings.Save();
				settings.Load();

				GlobalSettings loaded = new GlobalSettings();
				Assert.Equal(new[] { "reserved.test" }, settings.ServerSettings.reservedDomainNames);
				Assert.Equal(new[] { "reserved.test" }, loaded.ServerSettings.reservedDomainNames);
				Assert.True(loaded.ServerSettings.disableRemoteBounces);
				Assert.True(loaded.ServerSettings.requireSendAddressAuthMatch);
				Assert.True(loaded.ServerSettings.requireSendDomainAuthMatch);
			}
			finally
			{
				DataManager.mailRootPath = savedRoot;
			}
		}
	}
}
