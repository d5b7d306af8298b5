using System;

namespace EvbeDex.Common.TimeZone
{
    /// <summary>
    /// A time zone by its Windows time zone index. The biases are in minutes the Windows way:
    /// UTC = local time + bias (+ the standard or daylight bias).
    /// </summary>
    [Serializable]
    public class TimeZoneInfo
    {
        private readonly System.TimeZoneInfo zone;

        public TimeZoneInfo(int index, System.TimeZoneInfo zone)
        {
            Index = index;
            this.zone = zone;
        }

        public int Index { get; private set; }

        public int UTCBias
        {
            get { return -(int)zone.BaseUtcOffset.TotalMinutes; }
        }

        public int UTCBiasStandard
        {
            get { return 0; }
        }

        /// <summary>
        /// Minus the daylight saving delta of the rule in force now (usually -60), or 0 when the
        /// zone has no daylight saving time.
        /// </summary>
        public int UTCBiasDaylight
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                foreach (System.TimeZoneInfo.AdjustmentRule rule in zone.GetAdjustmentRules())
                {
                    if (rule.DateStart <= now && now <= rule.DateEnd)
                        return -(int)rule.DaylightDelta.TotalMinutes;
                }
                return 0;
            }
        }

        public bool IsDaylightUtc(DateTime utc)
        {
            return zone.IsDaylightSavingTime(DateTime.SpecifyKind(utc, DateTimeKind.Utc));
        }

        public DateTime ConvertFromUtc(DateTime utc)
        {
            return System.TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), zone);
        }

        public DateTime ConvertToUtc(DateTime local)
        {
            return System.TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), zone);
        }
    }
}
