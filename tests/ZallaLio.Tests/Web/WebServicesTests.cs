using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Web
{
	// What the older SOAP services (src/RenbeRix/WebServices/) read from the service, in this process: the
	// older user settings and the domain's mailbox limit.
	[Collection("Servers")]
	public class WebServicesTests
	{
		private readonly ServerStore store;

		public WebServicesTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void OlderUserSettingsAreSavedWithTheUser()
		{
			Mail mail = new Mail();
			string email = "ivy@" + ServerStore.Domain;
			UserData ivy = MailSessionTests.Login(mail, email, "ivy-pw");
			UserMailSettingsData settings = mail.GetUsersMailSettings(ivy.sessionStr, email);
			Assert.Equal(20, settings.composeRows);
			try
			{
				settings.composeRows = 30;
				settings.folderSortBy = "size";
				settings.hideDeletedItems = true;
				mail.SetUsersMailSettings(ivy.sessionStr, email, settings);

				UserMailSettingsData read = mail.GetUsersMailSettings(ivy.sessionStr, email);
				Assert.Equal(30, read.composeRows);
				Assert.Equal("size", read.folderSortBy);
				Assert.True(read.hideDeletedItems);
				string config = Directory.GetFiles(store.Root, "userConfig.xml", SearchOption.AllDirectories).Single(f => f.Contains("ivy"));
				Assert.Contains("<composeRows>30</composeRows>", File.ReadAllText(config));
			}
			finally
			{
				settings.composeRows = 20;
				settings.folderSortBy = "name";
				settings.hideDeletedItems = false;
				mail.SetUsersMailSettings(ivy.sessionStr, email, settings);
			}
		}

		[Fact]
		public void DomainSettingsCarryTheMailboxLimit()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			int before = domain.settings.maxMailboxSize;
			try
			{
				domain.settings.maxMailboxSize = 2048;
				Assert.Equal(2048, mail.GetDomainSettings(admin.sessionStr, ServerStore.Domain).maxMailboxSize);
			}
			finally
			{
				domain.settings.maxMailboxSize = before;
			}
		}
	}
}
