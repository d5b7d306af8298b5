using System;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Utilities;

namespace TcpServerLib
{
    /// <summary>
    /// Tracks Bounce Throttling on inbound mail for each domain
    /// </summary>
    public class ThrottleHelper
    {
        /// <summary>
        /// Keys are domain names trimmed and lower-cased, so names that differ only by case or
        /// surrounding spaces share one entry.
        /// </summary>
        private static Dictionary<string, DateTime> throttleEventDict = new Dictionary<string, DateTime>();
        private static Mailman _mailman = null;
        private static long throttleViolations_BouncesReceived = 0;
        private static long throttledConnections_BouncesReceived = 0;

		/// <summary>
		/// Number of Violations
		/// </summary>
		public static long ThrottleViolations_BouncesReceived
		{
			get { return ThrottleHelper.throttleViolations_BouncesReceived; }
		}

		public static long ThrottledConnections_BouncesReceived
		{
			get { return ThrottleHelper.throttledConnections_BouncesReceived; }
		}

		/// <summary>
		/// The Mailman object we use to Fire Events (Cached to cut down on calls to mailman)
		/// </summary>
		static private Mailman mailman
		{
			get
			{
				// The mailman is fetched on first use and then reused for every later call.
				if (_mailman == null)
					_mailman = Mailman.Get();
				return _mailman;
			}
		}

		private static string _bounceThrottleTypeFriendlyName = "";
		private static string BounceThrottleTypeFriendlyName
		{
			get
			{
				// An empty string means the name is not loaded yet, so the resource lookup runs on
				// first read.
				if (_bounceThrottleTypeFriendlyName.Length == 0)
					_bounceThrottleTypeFriendlyName = ResourceManager.GetGlobalResourceString("@ThrottleEvent_BouncesReceived");
				return _bounceThrottleTypeFriendlyName;
			}
		}

		/// <summary>
		/// Checks if a domain is currently throttled
		/// </summary>
		/// <param name="domain">domain to check</param>
		public static bool CheckIsThrottled(Domain domain)
		{
            // Throttling applies only on enterprise editions with the domain's hourly bounce limit
            // enabled. Otherwise the domain is never treated as throttled.
            if (!mailman.IsEnterprise || !domain.settings.maxBouncesReceivedPerHourEnabled)
                return false;

            long bouncesSoFar = domain.throttleWatcher_BouncesIn.Total;

			// The limit is inclusive. A total of 50 bounces against a limit of 50 already
			// throttles the domain.
			if (bouncesSoFar >= domain.settings.maxBouncesReceivedPerHour)
			{
				// The violation is reported first. Every throttled check then adds one rejected
				// connection, even when the violation is suppressed.
				ReportThrottleViolation(domain);
				ReportConnectionThrottled(domain);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Report a throttle value for the domain
		/// </summary>
		public static void ReportThrottleValue(Domain domain, int value)
		{
			// Outside enterprise editions bounces are not recorded, so the watcher total never
			// grows.
			if (!mailman.IsEnterprise)
				return;
			domain.throttleWatcher_BouncesIn.ReportValue(value);
		}

		/// <summary>
		/// Report that a connection was rejected due to throttling
		/// </summary>
		private static void ReportConnectionThrottled(Domain domain)
		{
			// Interlocked keeps the count exact when many sessions report at the same time.
			System.Threading.Interlocked.Increment(ref throttledConnections_BouncesReceived);
			mailman.AddDomainStat(domain.name, DomainStatType.ThrottledConnections_BouncesReceived, 1);
		}

		/// <summary>
		/// Report that a throttle violation occurred
		/// </summary>
		private static void ReportThrottleViolation(Domain domain)
		{
			string domainName = domain.name.Trim().ToLowerInvariant();
			if (throttleEventDict.ContainsKey(domainName))
			{
				DateTime lastEventDate = throttleEventDict[domainName];
				DateTime now = DateTime.Now;

				if (now < lastEventDate.AddHours(1))
					return;
			}
			// The totals and the event are updated only when the check above does not return
			// early.
			System.Threading.Interlocked.Increment(ref throttleViolations_BouncesReceived);
			mailman.AddDomainStat(domain.name, DomainStatType.ThrottleViolations_BouncesReceived, 1);

			List<EventArgument> args = new List<EventArgument>();
			args.Add(new EventArgumentString("domain", domain.name));
			args.Add(new EventArgumentString("throttlelimittype", BounceThrottleTypeFriendlyName));

			mailman.eventManager.FireEvent((int)EvbeDex.ZallaLio.EventCode.DomainThrottleViolation, args);
			throttleEventDict[domainName] = DateTime.Now;
		}

    }
}
