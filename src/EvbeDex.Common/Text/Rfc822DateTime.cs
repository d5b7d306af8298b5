using System;
using System.Globalization;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Dates as RFC 822/2822 headers write them.
    /// </summary>
    public static class Rfc822DateTime
    {
        /// <summary>
        /// "Sun, 13 Dec 2026 16:03:58 +0100": a local (or unspecified) time with the local
        /// offset, a UTC time with +0000.
        /// </summary>
        public static string ToString(DateTime date)
        {
            TimeSpan offset = date.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(date);
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            return date.ToString("ddd, d MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture)
                + sign + offset.Hours.ToString("00") + offset.Minutes.ToString("00");
        }
    }
}
