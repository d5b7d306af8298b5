using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Decides whether a connecting IP address is refused: addresses on the white list are always
	/// let in, those on the black list never, and an address that connects more often than a
	/// temporary blocking rule allows within its watch period is blocked for the rule's period.
	/// </summary>
	public class AccessManager
	{
		/// <summary>
		/// Raised when an address becomes temporarily blocked.
		/// </summary>
		public IntrusionDetectionNewBlockDelegate newBlockEvent;

		/// <summary>
		/// Connections refused; counted by the servers.
		/// </summary>
		public long BlockedConnections = 0;

		private readonly TemporaryIPBlocking[] rules;
		private readonly List<IPAccess> accessList;
		private Dictionary<string, List<DateTime>> attempts = new Dictionary<string, List<DateTime>>();
		private Dictionary<string, DateTime> blockedUntil = new Dictionary<string, DateTime>();
		private Dictionary<string, TemporaryIPBlocking> blockedBy = new Dictionary<string, TemporaryIPBlocking>();
		private readonly object lockObj = new object();

		public AccessManager(TemporaryIPBlocking[] rules, List<IPAccess> accessList)
		{
			this.rules = rules ?? new TemporaryIPBlocking[0];
			this.accessList = accessList ?? new List<IPAccess>();
		}

		/// <summary>
		/// Carries the connection history, temporary blocks and counts of a replaced manager over
		/// to its replacement. Nothing is copied when either is null.
		/// </summary>
		public static void CopyTempInfo(AccessManager source, AccessManager target)
		{
			if (source == null || target == null)
				return;

			lock (source.lockObj)
			{
				lock (target.lockObj)
				{
					target.attempts = new Dictionary<string, List<DateTime>>(source.attempts);
					target.blockedUntil = new Dictionary<string, DateTime>(source.blockedUntil);
					target.blockedBy = new Dictionary<string, TemporaryIPBlocking>(source.blockedBy);
					target.BlockedConnections = source.BlockedConnections;
				}
			}
		}

		public bool IsPermanentlyWhiteListed(string ip)
		{
			return IsListed(ip, IPAccessType.WhiteList);
		}

		/// <summary>
		/// Counts a connection from ip and returns true if it is refused.
		/// </summary>
		public bool IsBlackListed(string ip)
		{
			return Check(ip, true);
		}

		/// <summary>
		/// Returns true if a connection from ip is refused, without counting it.
		/// </summary>
		public bool IsBlackListedNoIncrement(string ip)
		{
			return Check(ip, false);
		}

		/// <summary>
		/// Forgets the connection history and lifts the temporary blocks.
		/// </summary>
		public void ClearHash()
		{
			lock (lockObj)
			{
				attempts.Clear();
				blockedUntil.Clear();
				blockedBy.Clear();
			}
		}

		/// <summary>
		/// The addresses temporarily blocked now, each with the rule that blocked it.
		/// </summary>
		public Dictionary<string, TemporaryIPBlocking> GetTemporaryBlocks()
		{
			Dictionary<string, TemporaryIPBlocking> blocks = new Dictionary<string, TemporaryIPBlocking>();
			DateTime now = DateTime.UtcNow;
			lock (lockObj)
			{
				foreach (KeyValuePair<string, DateTime> block in blockedUntil)
				{
					TemporaryIPBlocking rule;
					if (block.Value > now && blockedBy.TryGetValue(block.Key, out rule))
						blocks[block.Key] = rule;
				}
			}
			return blocks;
		}

		/// <summary>
		/// Lifts the temporary block of ip and forgets its connection history.
		/// </summary>
		public void Unblock(string ip)
		{
			lock (lockObj)
			{
				blockedUntil.Remove(ip);
				blockedBy.Remove(ip);
				attempts.Remove(ip);
			}
		}

		private bool IsListed(string ip, IPAccessType type)
		{
			foreach (IPAccess entry in accessList)
			{
				if (entry.type == type && entry.Matches(ip))
					return true;
			}
			return false;
		}

		private bool Check(string ip, bool count)
		{
			if (IsPermanentlyWhiteListed(ip))
				return false;
			if (IsListed(ip, IPAccessType.BlackList))
				return true;

			TemporaryIPBlocking newBlock = null;
			DateTime now = DateTime.UtcNow;
			lock (lockObj)
			{
				DateTime until;
				if (blockedUntil.TryGetValue(ip, out until))
				{
					if (until > now)
						return true;
					blockedUntil.Remove(ip);
					blockedBy.Remove(ip);
				}

				if (!count)
					return false;

				List<DateTime> times;
				if (!attempts.TryGetValue(ip, out times))
				{
					times = new List<DateTime>();
					attempts[ip] = times;
				}
				times.Add(now);

				int longestWatch = 0;
				foreach (TemporaryIPBlocking rule in rules)
				{
					longestWatch = Math.Max(longestWatch, rule.tempBlockWatchPeriod);
					if (newBlock != null || rule.tempBlockConnectionThreshold <= 0)
						continue;

					DateTime watchStart = now.AddMinutes(-rule.tempBlockWatchPeriod);
					int recent = times.FindAll(t => t >= watchStart).Count;
					if (recent > rule.tempBlockConnectionThreshold)
					{
						blockedUntil[ip] = now.AddMinutes(rule.tempBlockPeriod);
						blockedBy[ip] = rule;
						attempts.Remove(ip);
						newBlock = rule;
					}
				}

				if (newBlock == null)
				{
					DateTime keepFrom = now.AddMinutes(-longestWatch);
					times.RemoveAll(t => t < keepFrom);
					if (times.Count == 0)
						attempts.Remove(ip);
				}
			}

			if (newBlock == null)
				return false;

			IntrusionDetectionNewBlockDelegate handler = newBlockEvent;
			if (handler != null)
				handler(ip, newBlock.type);
			return true;
		}
	}
}
