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

        /// <summary>
        /// The empty time zone of an unknown index (Index -1): UTC, no daylight saving time.
        /// </summary>
        public TimeZoneInfo() : this(-1, System.TimeZoneInfo.Utc)
        {
        }

        public TimeZoneInfo(int index, System.TimeZoneInfo zone)
        {
            Index = index;
            this.zone = zone;
        }

        public int Index { get; private set; }

        /// <summary>
        /// The framework time zone this one wraps.
        /// </summary>
        public System.TimeZoneInfo SystemTZI
        {
            get { return zone; }
        }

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

        public string StandardName
        {
            get { return zone.StandardName; }
        }

        public string DaylightName
        {
            get { return zone.DaylightName; }
        }

        public string DisplayName
        {
            get { return zone.DisplayName; }
        }

        /// <summary>
        /// When daylight time begins, by the rule in force now; all zero without daylight time.
        /// </summary>
        public TimeZonePattern DaylightPattern
        {
            get
            {
                System.TimeZoneInfo.AdjustmentRule rule = CurrentRule();
                return rule == null ? new TimeZonePattern() : new TimeZonePattern(rule.DaylightTransitionStart);
            }
        }

        /// <summary>
        /// When standard time begins again, by the rule in force now; all zero without daylight time.
        /// </summary>
        public TimeZonePattern StandardPattern
        {
            get
            {
                System.TimeZoneInfo.AdjustmentRule rule = CurrentRule();
                return rule == null ? new TimeZonePattern() : new TimeZonePattern(rule.DaylightTransitionEnd);
            }
        }

        private System.TimeZoneInfo.AdjustmentRule CurrentRule()
        {
            DateTime now = DateTime.UtcNow;
            foreach (System.TimeZoneInfo.AdjustmentRule rule in zone.GetAdjustmentRules())
            {
                if (rule.DateStart <= now && now <= rule.DateEnd && rule.DaylightDelta != TimeSpan.Zero)
                    return rule;
            }
            return null;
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

        /// <summary>
        /// With adjustForDaylight the zone's daylight time counts (as ConvertFromUtc(utc)); without
        /// it only the zone's standard offset is applied.
        /// </summary>
        public DateTime ConvertFromUtc(DateTime utc, bool adjustForDaylight)
        {
            if (adjustForDaylight)
                return ConvertFromUtc(utc);
            return DateTime.SpecifyKind(utc + zone.BaseUtcOffset, DateTimeKind.Unspecified);
        }

        public DateTime ConvertToUtc(DateTime local, bool adjustForDaylight)
        {
            if (adjustForDaylight)
                return ConvertToUtc(local);
            return DateTime.SpecifyKind(local - zone.BaseUtcOffset, DateTimeKind.Utc);
        }
    }
}
