using System;
using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The server statistics calls of the report console (Reports/DataQueries).
	/// </summary>
	public static partial class RemoteWrapper
	{
		#region Statistics

		/// <summary>
		/// The server-wide statistics series the request names, over its dates and step.
		/// </summary>
		public static StatisticDataResult GetStats2(UserData usr, StatisticData2Request request)
		{
			return SessionCall(usr, sessionStr => RemoteServers.GetStats2(sessionStr, request));
		}

		/// <summary>
		/// The message counts of the last 5 minutes, hour, 24 hours and since the service started.
		/// </summary>
		public static MessageTrafficStatistics GetMessageTrafficStatistics(UserData usr)
		{
			return SessionCall(usr, sessionStr => RemoteServers.GetMessageTrafficStatistics(sessionStr));
		}

		/// <summary>
		/// The spool's busiest values of the type (senders, recipients, domains), each with its
		/// message count per timeframe, at most amount of them.
		/// </summary>
		public static Dictionary<string, List<SpoolStatInfo>> GetSpoolStats(UserData usr, SpoolStatType type, TimeSpan[] timeframes, int amount)
		{
			return SessionCall(usr, sessionStr => RemoteServers.GetSpoolStats(sessionStr, type, timeframes, amount));
		}

		#endregion
	}
}
