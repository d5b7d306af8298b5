/*
 * Holds one gateway's configuration together with its last spool count and whether fetching that
 * count succeeded.
 */
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Gateway;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class GatewayWatchItem
	{
		public GatewayConfig gateway;
		public int spoolCount = 0;
		public bool successfullyRetrievedSpoolCount = false;
	}
}
