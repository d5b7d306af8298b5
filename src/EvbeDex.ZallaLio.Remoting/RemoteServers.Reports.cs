using System;
using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members of the web's other RemoteServers copy that the report console uses.
	/// </summary>
	public partial class RemoteServers
	{
		/// <summary>
		/// Up to amount values of the type, each with its spool message count per timeframe.
		/// </summary>
		public static Dictionary<string, List<SpoolStatInfo>> GetSpoolStats(string sessionStr, SpoolStatType type, TimeSpan[] timeframes, int amount = 5)
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetSpoolStats(sessionStr, type, timeframes, amount);
		}
	}
}
