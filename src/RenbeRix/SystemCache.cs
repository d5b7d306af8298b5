/*
 * Caches per-domain system statistics for each date range in the ASP.NET application cache. The
 * lookup method returns the cached list on a hit; otherwise the update method fetches the list
 * remotely and stores it.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
    public class SystemCache
    {
        /// <summary>
        /// This is read when the type initializes, so its first use must happen during a request.
        /// </summary>
        public static Cache cache = HttpContext.Current.Cache;

        public static ArrayList SystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
        {
            string cacheItemKey = "system--alldomainstats--" + dateStart.Ticks + "--" + dateEnd.Ticks;
            object cachedItem = cache[cacheItemKey];

            if (cachedItem != null)
            {
                return (ArrayList)cachedItem;
            }

            return UpdateSystemStatSearchByDomain(USER, dateStart, dateEnd);
        }

        public static ArrayList UpdateSystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
        {
            string cacheItemKey = "system--alldomainstats--" + dateStart.Ticks + "--" + dateEnd.Ticks;

            ArrayList alUsers = RemoteWrapper.SystemStatSearchByDomain(USER, dateStart, dateEnd);
            // The entry has a fifteen-minute sliding expiry. The key omits the user, so every
            // caller shares one entry per range.
            cache.Insert(cacheItemKey, alUsers, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));

            return alUsers;
        }
    }
}
