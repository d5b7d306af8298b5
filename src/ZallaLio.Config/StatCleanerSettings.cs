/*
 * Serializable statistics cleanup settings. It holds domain and user progress counters, a last
 * completion date starting at DateTime.MinValue, and auto-delete switches with 13-month defaults;
 * server deletion starts off.
 */
using System;

namespace ZallaLio.Config
{
	[Serializable]
	public sealed class StatCleanerSettings
	{
		public int statCleanerProgress_Domains;
		public int statCleanerProgress_Users;
		public DateTime statCleanerLastCompletionDate = DateTime.MinValue;
		public bool statCleanerAutoDeleteServerStats = false;
		public bool statCleanerAutoDeleteDomainStats = true;
		public bool statCleanerAutoDeleteUserStats   = true;
		public int statCleanerAutoDeleteServerStatsMonths = 13;
		public int statCleanerAutoDeleteDomainStatsMonths = 13;
		public int statCleanerAutoDeleteUserStatsMonths   = 13;
	}

}
