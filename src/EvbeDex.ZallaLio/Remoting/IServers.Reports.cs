using System;
using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Server members the web's report console calls (Reports/DataQueries/_Predefined.cs).
	/// </summary>
	public partial interface IServers
	{
		Dictionary<string, List<SpoolStatInfo>> GetSpoolStats(string sessionStr, SpoolStatType type, TimeSpan[] timeframes, int amount);
	}
}
