using System;
using System.Collections.Generic;

namespace EvbeDex.Common.TimeZone
{
    /// <summary>
    /// The time zones by their Windows time zone index (the number the settings store), each
    /// resolved through the system's time zone data by its tz database name.
    /// </summary>
    public static class TimeZoneImporter
    {
        // Windows time zone index, tz database name.
        private static readonly object[,] Zones =
        {
            { 0, "Etc/GMT+12" }, { 1, "Pacific/Apia" }, { 2, "Pacific/Honolulu" }, { 3, "America/Anchorage" },
            { 4, "America/Los_Angeles" }, { 10, "America/Denver" }, { 13, "America/Chihuahua" }, { 15, "America/Phoenix" },
            { 20, "America/Chicago" }, { 25, "America/Regina" }, { 30, "America/Mexico_City" }, { 33, "America/Guatemala" },
            { 35, "America/New_York" }, { 40, "America/Indiana/Indianapolis" }, { 45, "America/Bogota" }, { 50, "America/Halifax" },
            { 55, "America/La_Paz" }, { 56, "America/Santiago" }, { 60, "America/St_Johns" }, { 65, "America/Sao_Paulo" },
            { 70, "America/Argentina/Buenos_Aires" }, { 73, "America/Godthab" }, { 75, "Atlantic/South_Georgia" }, { 80, "Atlantic/Azores" },
            { 83, "Atlantic/Cape_Verde" }, { 85, "Europe/London" }, { 90, "Africa/Casablanca" }, { 95, "Europe/Budapest" },
            { 100, "Europe/Warsaw" }, { 105, "Europe/Paris" }, { 110, "Europe/Berlin" }, { 113, "Africa/Lagos" },
            { 115, "Europe/Bucharest" }, { 120, "Africa/Cairo" }, { 125, "Europe/Helsinki" }, { 130, "Europe/Athens" },
            { 135, "Asia/Jerusalem" }, { 140, "Africa/Johannesburg" }, { 145, "Europe/Moscow" }, { 150, "Asia/Riyadh" },
            { 155, "Africa/Nairobi" }, { 158, "Asia/Baghdad" }, { 160, "Asia/Tehran" }, { 165, "Asia/Dubai" },
            { 170, "Asia/Yerevan" }, { 175, "Asia/Kabul" }, { 180, "Asia/Yekaterinburg" }, { 185, "Asia/Karachi" },
            { 190, "Asia/Kolkata" }, { 193, "Asia/Kathmandu" }, { 195, "Asia/Dhaka" }, { 200, "Asia/Colombo" },
            { 201, "Asia/Novosibirsk" }, { 203, "Asia/Yangon" }, { 205, "Asia/Bangkok" }, { 207, "Asia/Krasnoyarsk" },
            { 210, "Asia/Shanghai" }, { 215, "Asia/Singapore" }, { 220, "Asia/Taipei" }, { 225, "Australia/Perth" },
            { 227, "Asia/Irkutsk" }, { 230, "Asia/Seoul" }, { 235, "Asia/Tokyo" }, { 240, "Asia/Yakutsk" },
            { 245, "Australia/Darwin" }, { 250, "Australia/Adelaide" }, { 255, "Australia/Sydney" }, { 260, "Australia/Brisbane" },
            { 265, "Australia/Hobart" }, { 270, "Asia/Vladivostok" }, { 275, "Pacific/Port_Moresby" }, { 280, "Asia/Magadan" },
            { 285, "Pacific/Fiji" }, { 290, "Pacific/Auckland" }, { 300, "Pacific/Tongatapu" }
        };

        private static TimeZoneInfo[] defaults;

        /// <summary>
        /// Every zone of the table that the system knows, in index order.
        /// </summary>
        public static TimeZoneInfo[] ImportDefaults()
        {
            if (defaults == null)
            {
                var list = new List<TimeZoneInfo>();
                for (int i = 0; i < Zones.GetLength(0); i++)
                {
                    try
                    {
                        list.Add(new TimeZoneInfo((int)Zones[i, 0], System.TimeZoneInfo.FindSystemTimeZoneById((string)Zones[i, 1])));
                    }
                    catch (TimeZoneNotFoundException)
                    {
                    }
                    catch (InvalidTimeZoneException)
                    {
                    }
                }
                defaults = list.ToArray();
            }
            return defaults;
        }

        /// <summary>
        /// The zone of the index; when there is none, the machine's zone if
        /// <paramref name="useCurrentIfInvalid"/>, else null.
        /// </summary>
        public static TimeZoneInfo GetValidTimeZone(int index, bool useCurrentIfInvalid)
        {
            foreach (TimeZoneInfo zone in ImportDefaults())
            {
                if (zone.Index == index)
                    return zone;
            }
            return useCurrentIfInvalid ? GetCurrentTimeZone() : null;
        }

        /// <summary>
        /// The machine's zone. Its index is that of the first table zone with the same rules, or
        /// -1 when no table zone has them.
        /// </summary>
        public static TimeZoneInfo GetCurrentTimeZone()
        {
            System.TimeZoneInfo local = System.TimeZoneInfo.Local;
            for (int i = 0; i < Zones.GetLength(0); i++)
            {
                if ((string)Zones[i, 1] == local.Id)
                    return new TimeZoneInfo((int)Zones[i, 0], local);
            }
            foreach (TimeZoneInfo zone in ImportDefaults())
            {
                if (zone.UTCBias == -(int)local.BaseUtcOffset.TotalMinutes && zone.IsDaylightUtc(DateTime.UtcNow) == local.IsDaylightSavingTime(DateTime.UtcNow))
                    return new TimeZoneInfo(zone.Index, local);
            }
            return new TimeZoneInfo(-1, local);
        }
    }
}
