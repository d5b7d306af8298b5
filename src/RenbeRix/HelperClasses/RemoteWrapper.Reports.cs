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
		/// The domain's users, aliases, or other accounts (lists and unknown) with their traffic
		/// over the range (UserStatistics), for the domain statistics and bandwidth charts.
		/// </summary>
		public static System.Collections.ArrayList DomainStatSearchByUser(UserData usr, string domainName, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.DomainStatSearchByUser(s, domainName, dateStart, dateEnd));
		}

		public static System.Collections.ArrayList DomainStatSearchByAlias(UserData usr, string domainName, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.DomainStatSearchByAlias(s, domainName, dateStart, dateEnd));
		}

		public static System.Collections.ArrayList DomainStatSearchByOther(UserData usr, string domainName, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.DomainStatSearchByOther(s, domainName, dateStart, dateEnd));
		}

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
