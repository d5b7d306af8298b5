/*
 * Plain data: a guid, a spool count and a flag for successful retrieval.
 */
using System;

namespace ZallaLio.Config.Gateway
{
	[Serializable]
	public class GatewayStats
	{
		public bool successfullyRetrievedStats = false;

		public int spoolCount = 0;

		public string guid = "";
	}
}
