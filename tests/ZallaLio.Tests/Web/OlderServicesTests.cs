using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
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
		public OlderServicesTests(ServerStore store)
		{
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
	}
}
