/*
 * Returns system-admin quick stats through a short-lived entry in the ASP.NET cache. A cache hit
 * is returned straight away. On a miss, the stats are fetched over the user's remote session; if
 * that call throws, the user logs in again and the fetch is retried once. A non-null result is
 * then cached for 15 seconds, or for 1 second when its CPU value is -1.
 */
using System;
using System.Web;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;

using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.Web;
using EvbeDex.Standards;

using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;

using RenbeRix.HelperClasses.Sharing;
using System.Runtime.Remoting.Messaging;

using System.Net.Mail;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    public class QuickStatsCollector
    {
        private static object quickstatslocker = new object();
        private static DateTime QuickStatsLastRefresh = DateTime.MinValue;
        private static SystemAdminQuickStats QuickStatsLast = null;
        
        /// <summary>
        /// Cache lifetimes in seconds: the longer one applies to stats that carry a CPU reading,
        /// the shorter one when CPU is reported as -1.
        /// </summary>
        public const int SECONDS_TO_CACHE_SYSADMIN_QUICKSTATS = 15;
        public const int SECONDS_TO_CACHE_SYSADMIN_QUICKSTATS_NOCPU = 1;

        public static SystemAdminQuickStats GetSystemAdminQuickStats(UserData userData)
        {
            SystemAdminQuickStats qs = null;
            try
            {
                // A failure while reading the cache, or the lack of a current HTTP context, falls
                // through to a fresh fetch below.
                HttpContext hc = HttpContext.Current;
                if (hc != null)
                {
                    object data = hc.Cache["SystemAdminQuickStats"];
                    if (data != null)
                    {
                        qs = (SystemAdminQuickStats)data;
                        return qs;
                    }
                }
            }
            catch { }

            {
                QuickStatsLastRefresh = DateTime.Now;

                try 
                {
                    qs = RemoteMail.GetSystemAdminQuickStats(userData.sessionStr);
                }
                catch
                {
                    // System admins log in with the bare user name and others as name@domain. The
                    // new session serves only this call, because reassigning the parameter does
                    // not change the caller's reference. If the retry also throws, the exception
                    // reaches the caller.
                    string username = userData.securityFlags.IsSystemAdmin ? userData.userName : userData.userName + "@" + userData.domain;
                    userData = RemoteWrapper.Login(username, userData.password);

                    qs = RemoteMail.GetSystemAdminQuickStats(userData.sessionStr);
                }

                QuickStatsLast = qs;

                try 
                {
                    HttpContext hc = HttpContext.Current;
                    if (hc != null && qs != null)
                    {
                        hc.Cache.Insert(
                        "SystemAdminQuickStats",
                        qs,
                        null,
                        DateTime.Now.AddSeconds((qs.CPU == -1 ? SECONDS_TO_CACHE_SYSADMIN_QUICKSTATS_NOCPU : SECONDS_TO_CACHE_SYSADMIN_QUICKSTATS)),
                        System.Web.Caching.Cache.NoSlidingExpiration,
                        System.Web.Caching.CacheItemPriority.High,
                        null);
                    }
                }
                catch { }
            }
            return qs;
        }
    }
}
