using System;

namespace EvbeDex.Common.ExtensionMethods
{
    public static class TimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static TimeSpan Days(this int value)
        {
            return TimeSpan.FromDays(value);
        }

        public static TimeSpan Hours(this int value)
        {
            return TimeSpan.FromHours(value);
        }

        public static TimeSpan Minutes(this int value)
        {
            return TimeSpan.FromMinutes(value);
        }

        public static TimeSpan Seconds(this int value)
        {
            return TimeSpan.FromSeconds(value);
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static long ToUnixTime(this DateTime value)
        {
            return (long)(value.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// The short date and short time in the current culture, e.g. "11/18/2009 7:15 AM" (DateTime.TryParse
        /// reads it back).
        /// </summary>
        public static string ToShortDateAndTimeString(this DateTime value)
        {
            return value.ToShortDateString() + " " + value.ToShortTimeString();
        }

        /// <summary>
        /// A span as text, largest unit first ("2 Days 5 Hours 30 Minutes"): whole days always
        /// (when any), then hours, minutes and seconds each when asked for; a negative span reads
        /// as zero. The unit names are the global resources @Days, @Hours, @Minutes, @Seconds.
        /// </summary>
        public static string ToDurationString(this TimeSpan value, bool includeSeconds, bool includeMinutes, bool includeHours)
        {
            if (value < TimeSpan.Zero)
                value = TimeSpan.Zero;
            var parts = new System.Collections.Generic.List<string>();
            if (value.Days > 0)
                parts.Add(value.Days + " " + ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@Days").TrimStart('@'));
            if (includeHours && (value.Hours > 0 || parts.Count > 0))
                parts.Add(value.Hours + " " + ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@Hours").TrimStart('@'));
            if (includeMinutes)
                parts.Add(value.Minutes + " " + ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@Minutes").TrimStart('@'));
            if (includeSeconds)
                parts.Add(value.Seconds + " " + ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@Seconds").TrimStart('@'));
            return string.Join(" ", parts);
        }

        private static readonly string[] XmlDateTimeFormats = { "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyyMMdd'T'HHmmss'Z'" };

        /// <summary>
        /// The UTC time as ActiveSync and XML write it, e.g. 2009-11-18T07:15:00.000Z.
        /// </summary>
        public static string ToXmlDateTime(this DateTime value)
        {
            return value.ToString(XmlDateTimeFormats[0], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The UTC time written in text (as ToXmlDateTime writes it, with or without milliseconds,
        /// or in the compact basic form 20091118T071500Z); the value itself when the text is none
        /// of these.
        /// </summary>
        public static DateTime SetTimeFromXmlDateTime(this DateTime value, string text)
        {
            DateTime parsed;
            if (DateTime.TryParseExact(text, XmlDateTimeFormats, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out parsed))
                return parsed;
            return value;
        }
    }
}
