using System;
using System.Collections.Generic;
using EvbeDex.Common.TimeZone;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Keeps a cache of time zones by index. The dictionary has no lock, so one instance should not
    /// be shared across threads.
    /// </summary>
    public class TimeZoneHelper
    {
        /// <summary>
        /// Gets the current local date and time based on the specified time zone index
        /// </summary>
        /// <param name="timeZoneIndex">The time zone index to determine the current local date and time</param>
        /// <returns></returns>
        public DateTime GetLocalNow(int timeZoneIndex)
        {
            TimeZoneInfo tzi = null;

            if (tziDict.ContainsKey(timeZoneIndex))
            {
                tzi = tziDict[timeZoneIndex];
            }
            else
            {
                tzi = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);

                if (tzi == null)
                {
                    // An unknown index falls back to server local time and is not cached, so it is
                    // looked up again on every call.
                    return DateTime.Now;
                }

                tziDict[timeZoneIndex] = tzi;
            }

            return tzi.ConvertFromUtc(DateTime.UtcNow);
        }

        private Dictionary<int, TimeZoneInfo> tziDict = new Dictionary<int, TimeZoneInfo>();
    }
}
