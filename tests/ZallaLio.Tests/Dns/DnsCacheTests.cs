using System.Collections.Generic;
using EvbeDex.DNS;
using ZallaLio.Tests.EvbeDex;
using Xunit;

namespace ZallaLio.Tests.Dns
{
	public class DnsCacheTests
	{
		[Fact]
		public void CachedMxAnswerOutlivesTheServersChangeUntilTheCacheIsCleared()
		{
			DnsManager.DnsServers = new[] { "127.0.0.1" };
			MXLookup.dnsLookupType = DnsLookupOption.UsePrimaryTryOthers;
			DnsManager.cacheDns = true;
			DnsManager.ClearCache();
			long hits = DnsManager.totalCacheHits;
			try
			{
				// the server stays up and stops knowing the name: a lookup that reached it answers at once (a lookup
				// sent to no server waits on Mono's receive timeout, which a busy machine's GC signals keep restarting)
				using (FakeDnsServer dns = new FakeDnsServer())
				{
					dns.Mx["cached.test"] = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(10, "mx.cached.test") };
					Assert.Single(MXLookup.Lookup("cached.test"));
					dns.Mx.Clear();

					Assert.Equal("mx.cached.test", Assert.Single(MXLookup.Lookup("cached.test")).exchange);
					Assert.Equal(hits + 1, DnsManager.totalCacheHits);

					DnsManager.ClearCache();
					Assert.Empty(MXLookup.Lookup("cached.test"));
				}
			}
			finally
			{
				DnsManager.cacheDns = false;
				DnsManager.ClearCache();
			}
		}
	}
}
